// Jobs of a single-player game in Level1, as a user plays it with console commands.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Game.Entities;
using Game.Gadgets;
using Game.Logic;
using Game.Logic.Entities;
using Game.Utils;
using Game.Weapons;

public class PlayJobTests : GameTest
{
    /// <summary>
    /// Each test starts from the menu, and the half second lets Level1 load before the test body
    /// runs.
    /// </summary>
    public PlayJobTests() { Run("click Singleplayer", "wait 0.5"); }

    static Vector3 Ship { get { return Player.instance.transform.position; } }

    /// <summary>
    /// The position is written directly, without steering. Tests use this to land on pickups or to
    /// leave the floor at once.
    /// </summary>
    static void Teleport(Vector3 position) { Player.instance.transform.position = position; }

    static GameObject[] All(string name)
    {
        // FindObjectsOfType skips inactive objects, so anything hidden by Hide drops out of every
        // later lookup.
        return ((GameObject[])Object.FindObjectsOfType(typeof(GameObject))).Where(g => g.name == name).ToArray();
    }

    /// <summary>Takes the pickups of that name out of play, so that the one touched next fills the first slot.</summary>
    static void Hide(string name) { foreach (GameObject g in All(name)) g.SetActive(false); }

    /// <summary>Runs the game until an object of that name exists, then moves the ship onto it.</summary>
    GameObject WaitAndTouch(string name)
    {
        // This polls for at most 40 half-second waits, or 20 seconds of game time. First throws if
        // nothing of that name has spawned by then.
        for (int i = 0; i < 40 && All(name).Length == 0; i++) Run("wait 0.5");
        GameObject found = All(name).First();
        Teleport(found.transform.position);
        // The short wait lets the contact at the new position take effect before the caller
        // asserts.
        Run("wait 0.2");
        return found;
    }

    [Fact]
    public void WasdSteersTheShipTiltsTheThrusterAndItFallsWhereThereIsNoFloor()
    {
        // Holding W and D for a second must move the ship to positive z and x and drive the
        // thruster light above 3. The height stays at 1 to one decimal place while there is floor
        // below.
        Run("key W", "key D", "wait 1");
        Assert.True(Ship.z > 1 && Ship.x > 1);
        Assert.True(GameObject.Find("ThrusterLight").GetComponent<Light>().intensity > 3);
        Assert.Equal(1f, Ship.y, 1);
        Run("release W", "release D");
        // At x 70 there is no floor, so within half a second the ship must sink below 0.
        Teleport(new Vector3(70, 1, 0));
        Run("wait 0.5");
        Assert.True(Ship.y < 0);
    }

    [Fact]
    public void TurretAimsAtThePointer()
    {
        // Each pointer position must turn the turret forward vector to within 0.9 of one axis: +x
        // for the first and +z for the second.
        Run("mouse 780 300", "wait 0.1");
        Assert.True(Player.turret.forward.x > 0.9f);
        Run("mouse 400 590", "wait 0.1");
        Assert.True(Player.turret.forward.z > 0.9f);
    }

    [Fact]
    public void LeftButtonFiresALaserInThePlayersColourThatFliesForItsTimeToLive()
    {
        // The pointer at 400,590 aims along +z. So after 0.3 seconds the laser must be more than 3
        // units ahead of the ship, and it must be gone after 2 more seconds.
        string heard = Run("mouse 400 590", "tap Mouse0", "wait 0.3");
        GameObject laser = All("Laser").Single();
        Assert.Equal(Color.red.ToString(), laser.GetComponent<MeshRenderer>().material.color.ToString());
        Assert.True(laser.transform.position.z > Ship.z + 3);
        Assert.Contains("Sound: singleShot", heard);
        Run("wait 2");
        Assert.Empty(All("Laser"));
    }

    [Fact]
    public void EnemiesAndPickupsSpawnOnTheTerrainOutsideTheNoSpawnRadiusAndDifficultyRisesWithScore()
    {
        // Ten seconds is given for the spawners to fill. Every monster must stay within 45 units
        // on x and z and carry the same red as the player's laser.
        Run("wait 10");
        GameObject[] monsters = All("MonsterSmall");
        Assert.NotEmpty(monsters);
        Assert.NotEmpty(All("HealthKit"));
        foreach (var m in monsters)
        {
            Assert.True(Mathf.Abs(m.transform.position.x) <= 45 && Mathf.Abs(m.transform.position.z) <= 45);
            Assert.Equal(Color.red.ToString(), m.transform.Find("Color").GetComponent<SkinnedMeshRenderer>().material.color.ToString());
        }
        // No wait follows Add, so the difficulty must rise at the moment the score changes.
        float before = GameMode.singleton.dificulty;
        Score.singleton.Add(100);
        Assert.True(GameMode.singleton.dificulty > before);
    }

    [Fact]
    public void AnEnemyNearTheShipHurtsIt()
    {
        for (int i = 0; i < 20 && All("MonsterSmall").Length == 0; i++) Run("wait 0.5");
        // The monster is placed 1.5 units away, and one 0.1-second step must already lower health,
        // the slider and the damage overlay.
        All("MonsterSmall").First().transform.position = Ship + new Vector3(1.5f, 0, 0);
        string heard = Run("wait 0.1");
        Assert.True(Player.singleton.currentHealth < 100);
        Assert.Contains("Sound: looseHealth", heard);
        Assert.True(Find<Slider>("Slider").value < 100);
        Assert.True(Find<Image>("Damage").color.a > 0);
    }

    [Fact]
    public void ALaserOfTheEnemysColourKillsItForScore()
    {
        for (int i = 0; i < 20 && All("MonsterSmall").Length == 0; i++) Run("wait 0.5");
        GameObject monster = All("MonsterSmall").First();
        // The monster is put 6 units ahead on z, on the same line as the aimed shot. The laser
        // must be used up by the hit as well as kill the monster.
        monster.transform.position = Ship + new Vector3(0, 0, 6);
        string heard = Run("mouse 400 590", "tap Mouse0", "wait 0.5");
        Assert.True(monster == null);
        Assert.True(Score.singleton.Get() > 0);
        Assert.Contains("Sound: explode", heard);
        Assert.Empty(All("Laser"));
    }

    [Fact]
    public void ScoreDisplaySweepsToTheNewScore()
    {
        Score.singleton.Add(1234);
        Run("wait 0.2");
        // 0.2 seconds in, the display is still sweeping and shows a '*'. After 3 more seconds it
        // settles on the number right-aligned in 20 characters.
        Assert.Contains("*", Find<Text>("ScoreVisualizer").text);
        Run("wait 3");
        Assert.Equal("1234".PadLeft(20), GameObject.Find("ScoreVisualizer").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void AHealthKitIsPickedUpAndHealsUpToTheMaximum()
    {
        // Damage of 30 leaves 70. Hiding shields makes the kit fill slot 1, so Alpha1 uses it, and
        // healing must land above 70 but not past 100.
        Player.singleton.Damage(30);
        Hide("Shield");
        WaitAndTouch("HealthKit");
        Assert.True(GameObject.Find("GadgetItem1").transform.Find("HealthKitIcon").gameObject.activeSelf);
        string heard = Run("tap Alpha1", "wait 0.1");
        Assert.True(Player.singleton.currentHealth > 70 && Player.singleton.currentHealth <= 100);
        Assert.Contains("Sound: gainHealth", heard);
        Assert.True(Find<Image>("Heal").color.a > 0);
    }

    [Fact]
    public void AShieldKeepsEnemiesOffAndShrinksAwayAfterItsTime()
    {
        Hide("HealthKit");
        WaitAndTouch("Shield");
        string heard = Run("tap Alpha1", "wait 1");
        var shield = Player.instance.GetComponentInChildren<ShieldPowerup>();
        Assert.Equal(15f, shield.transform.localScale.x, 1);
        Assert.Contains("Sound: startShield", heard);
        // An existing monster is used if there is one. Otherwise WaitAndTouch waits for a monster
        // and moves the ship onto it.
        GameObject monster = All("MonsterSmall").FirstOrDefault() ?? WaitAndTouch("MonsterSmall");
        monster.transform.position = Ship + new Vector3(2, 0, 0);
        Run("wait 0.1");
        // The monster is put 2 units away but must end up more than 5 units off after the shield's
        // push.
        Assert.True(Vector3.Distance(monster.transform.position, Ship) > 5);
        // Exactly one stopShield line must come within the next 6 seconds, and the shield
        // component must be destroyed by then.
        Assert.Single(Run("wait 6").Split('\n'), l => l == "Sound: stopShield");
        Assert.True(shield == null);
    }

    [Fact]
    public void AShotgunPickupArmsTheShipWithItsAmmunition()
    {
        // One shot from a picked-up shotgun must spawn three lasers and lower the ammo text by
        // exactly one.
        WaitAndTouch("Shotgun");
        Assert.True(GameObject.Find("ShotgunIcon") != null);
        int ammo = int.Parse(Find<Text>("ammo").text);
        Run("mouse 400 590", "tap Mouse0", "wait 0.1");
        Assert.Equal(3, All("Laser").Length);
        Assert.Equal((ammo - 1).ToString(), Find<Text>("ammo").text);
    }

    [Fact]
    public void DeathPausesTheGameShowsGameOverAndFinishQuitsToTheMenu()
    {
        // 1000 damage is far above full health. After 1.5 seconds time must be stopped and the
        // game-over image almost opaque.
        Player.singleton.Damage(1000);
        Run("wait 1.5");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Find<Image>("GameOver").color.a > 0.9f);
        Assert.True(Find<Image>("Damage").color.a > 0.5f);
        // Finish must still reach the menu even though the time scale is 0.
        Assert.Contains("--- scene Menu", Run("click Finish", "wait 0.5", "show"));
    }

    [Fact]
    public void FallingIntoTheKillPlaneKillsTheShip()
    {
        // From x 70 the ship falls. Three seconds must bring the same stopped, game-over state as
        // death by damage.
        Teleport(new Vector3(70, 1, 0));
        Run("wait 3");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Find<Button>("Finish").enabled);
    }

    [Fact]
    public void PAndOPauseAndUnpauseTimeSpawnersAndEntities()
    {
        // Three seconds first lets entities spawn, and NotEmpty below keeps the check over every
        // entity from passing on an empty list.
        Run("wait 3", "tap P", "wait 0.1");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameMode.singleton.paused);
        Assert.All(Player.instance.GetComponentsInChildren<Game.Logic.Spawner>(), s => Assert.True(s.paused));
        Assert.True(Player.singleton.paused);
        Assert.NotEmpty(GameMode.singleton.entityList.GetPerPlayer(1));
        Assert.All(GameMode.singleton.entityList.GetPerPlayer(1), e => Assert.True(e.paused));
        // O must undo P for both the time scale and the GameMode flag.
        Run("tap O", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameMode.singleton.paused);
    }

    [Fact]
    public void EscapeQuitsToTheMenu()
    {
        Assert.Contains("--- scene Menu", Run("tap Escape", "wait 0.5", "show"));
    }

    [Fact]
    public void CameraFollowsTheShip()
    {
        Run("key W", "wait 2", "release W", "wait 1");
        // After moving along +z and settling, the camera z must trail the ship by about 6.5,
        // within 1.5.
        Assert.True(Mathf.Abs(Ship.z - 6.5f - Camera.main.transform.position.z) < 1.5f);
    }
}
