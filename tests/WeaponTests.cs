// The weapon tray and panel in a started single-player game: shotgun pickups dropped on the ship,
// fired with the left button.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Game.Logic.Entities;
using Game.Network;
using Game.Weapons;

public class WeaponTests : GameTest
{
    /// <summary>
    /// Each test starts from a single-player game loaded from the menu.
    /// </summary>
    public WeaponTests() { Run("click Singleplayer", "wait 0.5"); }

    static void PickUpShotgun(float projectiles)
    {
        // The pickup is created on the ship so it is touched at once. Its index is the local
        // controller's, so it counts as this player's pickup.
        var pickup = (GameObject)Object.Instantiate(Resources.Load("Entities/Weapons/Shotgun/Shotgun"), Player.instance.transform.position, Quaternion.identity);
        var weapon = pickup.AddComponent<WeaponEntity>();
        weapon.index = Controller.singleton.index;
        weapon.weaponType = Weapon.Type.Shotgun;
        weapon.projectilesAmount = projectiles;
        // Three steps give the pickup time to be collected before the test asserts.
        Engine.Step(3);
    }

    [Fact]
    public void AShotgunGoesAheadOfThePistolAndAnotherShotgunAddsItsAmmunition()
    {
        // 3 and 2 projectiles must merge into one shotgun of 5. The tray must list it ahead of the
        // pistol.
        PickUpShotgun(3);
        PickUpShotgun(2);

        Assert.Equal(new[] { Weapon.Type.Shotgun, Weapon.Type.Pistol }, WeaponTray.singleton.weapons.Select(w => w.type));
        Assert.Equal(5, WeaponTray.singleton.getActiveWeapon.numberOfProjectiles);
        Run("wait 0.1");
        Assert.NotNull(GameObject.Find("ShotgunIcon"));
        Assert.Equal("5", Find<Text>("ammo").text);
    }

    [Fact]
    public void WeaponKeysOneAndTwoSelectThePistolAndTheShotgun()
    {
        PickUpShotgun(3);
        // Alpha1 selects the pistol and Alpha2 the shotgun. The ammo text must return to the
        // shotgun's 3.
        Run("tap Alpha1", "wait 0.1");
        Assert.Equal(Weapon.Type.Pistol, WeaponTray.singleton.getActiveWeapon.type);
        Assert.NotNull(GameObject.Find("PistolIcon"));

        Run("tap Alpha2", "wait 0.1");
        Assert.Equal(Weapon.Type.Shotgun, WeaponTray.singleton.getActiveWeapon.type);
        Assert.Equal("3", Find<Text>("ammo").text);
    }

    [Fact]
    public void AnEmptiedShotgunFallsBackToThePistol()
    {
        // With 2 projectiles, the first click must fire three bullets and the second must empty
        // the gun.
        PickUpShotgun(2);
        Run("tap Mouse0", "wait 0.1");
        Assert.Equal(3, Object.FindObjectsOfType(typeof(Bullet)).Length);
        Run("tap Mouse0", "wait 0.1");

        // The emptied shotgun must leave the tray with only the pistol, show the pistol icon and
        // clear the ammo text, without logging an error.
        Assert.Equal(new[] { Weapon.Type.Pistol }, WeaponTray.singleton.weapons.Select(w => w.type));
        Assert.Null(GameObject.Find("ShotgunIcon"));
        Assert.NotNull(GameObject.Find("PistolIcon"));
        Assert.Equal("", Find<Text>("ammo").text);
        Assert.DoesNotContain("Error:", log.ToString());
    }
}
