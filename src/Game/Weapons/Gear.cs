/*
 * Callbacks for a weapon being added and for running out of projectiles.
 */
namespace Game.Weapons
{
    // ========================================================================
    public delegate void WeaponAdded(Weapon weapon);
    public delegate void OutOfProjectilesEvent(Weapon emptyWeapon);
}
