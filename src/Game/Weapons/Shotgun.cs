/*
 * Spread weapon that spawns three lasers per trigger pull, one straight ahead and two offset by 10
 * degrees. It uses the base ammunition count and ranks above the pistol in the tray.
 */
using Game.Logic.Entities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Weapons
{

	/// <summary>
	/// Deals earthshattering damage when it hit something
	/// </summary>
	public class Shotgun : Weapon
	{

		public override Type type
		{
			get
			{
				return Weapon.Type.Shotgun;
			}
		}
		/// <summary>
		/// Priority 2 beats the default 1, so sorting the tray puts a shotgun in front of the
		/// pistol.
		/// </summary>
		public override int priority
		{
			get
			{
				return 2;
			}
		}

		public override string GetWeaponSpriteIcon()
		{
			return "Sprites/Weapons/icon_shotgun";
		}
		/// <summary>
		/// Shoots three bullets from here
		/// </summary>
		/// <param name="direction"></param>
		/// <returns></returns>
		public override List<GameObject> Shoot(Quaternion direction)
		{
			// Decrements projectiles
			base.Shoot(direction);
			// Create prefab
			UnityEngine.Object laserPrefab = Resources.Load("Entities/Projectiles/Laser");
			// Instantiate
			GameObject projectile1 = InstantiateProjectile(laserPrefab, direction);
			// Shoot 2 more

			Quaternion dir2 = direction * Quaternion.Euler(0, 10f, 0);
			// Multiplying on the right turns about the weapon's own up axis, so the spread stays
			// symmetric around the aimed direction.
			GameObject projectile2 = InstantiateProjectile(laserPrefab, dir2);
			Quaternion dir3 = direction * Quaternion.Euler(0, -10, 0);
			GameObject projectile3 = InstantiateProjectile(laserPrefab, dir3);

			// Return 
			return new List<GameObject> { projectile1, projectile2, projectile3 };
		}


	}

}
