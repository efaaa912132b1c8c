// Jobs of the Level1 scene's own objects and of what lives on between scenes.
using System.Linq;
using UnityEngine;
using Xunit;
using Game.Entities;
using Game.Gadgets;
using Game.Logic;
using Game.Logic.Entities;
using Game.Network;
using Game.Utils;

public class SceneJobTests : GameTest
{
    /// <summary>
    /// The height is fixed at 1, the ship's height on the floor.
    /// </summary>
    static void Teleport(float x, float z) { Player.instance.transform.position = new Vector3(x, 1, z); }

    static int Count(string name)
    {
        // This counts only active objects of exactly that name.
        return ((GameObject[])Object.FindObjectsOfType(typeof(GameObject))).Count(g => g.name == name);
    }

    [Fact]
    public void AKeyOpensTheEnergyWallOfItsColour()
    {
        // At 10,-10 without the key the wall keeps scale 1. The key at -10,-10 must vanish into
        // the tray as PURPLE, and then the same spot must shrink the wall to 0 within 1.5 seconds.
        Run("click Singleplayer", "wait 0.5");
        Transform wall = GameObject.Find("EnergyWall").transform;
        Teleport(10, -10);
        Run("wait 1.5");
        Assert.Equal(1f, wall.localScale.x);
        Teleport(-10, -10);
        Run("wait 0.2");
        Assert.Null(GameObject.Find("Key"));
        Assert.True(KeyTray.singleton.HasKey(KeyType.PURPLE));
        Teleport(10, -10);
        Run("wait 1.5");
        Assert.Equal(0f, wall.localScale.x);
    }

    [Fact]
    public void DayNightLightSpinningKeyDepthTextureAndWallContacts()
    {
        Run("click Singleplayer", "wait 0.5");
        Assert.Equal(DepthTextureMode.DepthNormals, Camera.main.depthTextureMode);
        float yaw = GameObject.Find("Key").transform.rotation.eulerAngles.y;
        // z -19.2 puts the ship against a wall, and in the same 0.2 seconds the key's yaw must
        // change.
        Teleport(0, -19.2f);
        string log = Run("wait 0.2");
        Assert.Contains("wall collision enter", log);
        Assert.NotEqual(yaw, GameObject.Find("Key").transform.rotation.eulerAngles.y);
        // Nine waits of 10 seconds give 90 seconds of game time for the sun to dim below 1. The
        // heal after each wait keeps enemies from ending the game first.
        for (int i = 0; i < 9; i++)
        {
            Run("wait 10");
            Player.singleton.Heal(100);
        }
        Assert.True(GameObject.Find("Sun").GetComponent<Light>().intensity < 1f);
    }

    [Fact]
    public void SceneSpawnZoneSpawnsAroundTheShipWhileItIsInside()
    {
        Run("click Singleplayer", "wait 0.5");
        // At 25,25 the ship is inside the spawn zone. Every cube spawned there must be at least
        // noSpawnRadius from the ship.
        Teleport(25, 25);
        Run("wait 0.5");
        int inside = Count("Cube");
        Assert.True(inside > 0);
        Assert.All(((GameObject[])Object.FindObjectsOfType(typeof(GameObject))).Where(g => g.name == "Cube"),
            c => Assert.True(Vector3.Distance(c.transform.position, Player.instance.transform.position) >= Player.singleton.noSpawnRadius));
        // After leaving, the count taken at 0.2 seconds must not grow over the next 0.5 seconds,
        // so spawning stops while the ship is outside.
        Teleport(0, 0);
        Run("wait 0.2");
        int left = Count("Cube");
        Run("wait 0.5");
        Assert.Equal(left, Count("Cube"));
    }

    [Fact]
    public void ColliderSpawnerStartsWhenTheShipEntersAndPausesWhenItLeaves()
    {
        Run("click Singleplayer", "wait 0.5");
        // The spawner must stay paused until the ship reaches -25,25, and it must pause again once
        // the ship is back at the origin.
        var spawner = GameObject.Find("ColliderSpawner").GetComponent<ColliderSpawner>();
        Assert.True(spawner.paused);
        Teleport(-25, 25);
        Run("wait 0.2");
        Assert.False(spawner.paused);
        Teleport(0, 0);
        Run("wait 0.2");
        Assert.True(spawner.paused);
    }

    [Fact]
    public void NetworkObjectPersistsLevelObjectsGoOnTheMenuAndSceneMessagesArrive()
    {
        GameObject network = GameObject.Find("NetworkManager");
        // The same NetworkManager instance must survive the load from the menu, and discovery must
        // be running as the server.
        Run("click ToMultiplayer", "click Multiplayer", "wait 0.5");
        Assert.True(GameObject.Find("NetworkManager") == network);
        Assert.NotNull(GameObject.Find("AudioController"));
        Assert.True(Discovery.singleton.running && Discovery.singleton.isServer);
        GameMode.singleton.levelDescription = "Hold the line";
        // Restart must rebuild the broadcast with the level description as its last
        // newline-separated field, the message field that RunningGame reads.
        Discovery.singleton.Restart();
        Assert.EndsWith("\nHold the line", Discovery.singleton.broadcastData);
        // Leaving for the menu keeps the network object but must drop the level's AudioController
        // and stop discovery.
        Run("tap Escape", "wait 0.5");
        Assert.True(GameObject.Find("NetworkManager") == network);
        Assert.Null(GameObject.Find("AudioController"));
        Assert.False(Discovery.singleton.running);
    }

    [Fact]
    public void SoundsPlayForMusicShotsPickupsAndStopWhilePaused()
    {
        string heard = Run("click Singleplayer", "wait 0.5", "tap Mouse0", "wait 0.5");
        Assert.Contains("Sound: inGameMusic", heard);
        Assert.Contains("Sound: singleShot", heard);
        Assert.Contains("Sound: click", PickUp());
        // After P, neither a click nor half a second of game may log any sound.
        heard = Run("tap P", "tap Mouse0", "wait 0.5");
        Assert.DoesNotContain("Sound:", heard);
    }

    string PickUp()
    {
        // PickUp waits up to 20 seconds for a health kit, moves the ship onto it and returns what
        // is logged in the next 0.2 seconds.
        for (int i = 0; i < 40 && Count("HealthKit") == 0; i++) Run("wait 0.5");
        Player.instance.transform.position = GameObject.Find("HealthKit").transform.position;
        return Run("wait 0.2");
    }

    [Fact]
    public void GadgetKeyF1UsesTheFirstSlotsGadget()
    {
        Run("click Singleplayer", "wait 0.5");
        // Health is lowered first so that the kit's effect shows. F1 must use slot 1 and leave it
        // showing the empty icon.
        Player.singleton.Damage(30);
        PickUp();
        Run("tap F1", "wait 0.1");
        Assert.True(Player.singleton.currentHealth > 70);
        Assert.True(GameObject.Find("GadgetItem1").transform.Find("EmptyIcon").gameObject.activeSelf);
    }
}
