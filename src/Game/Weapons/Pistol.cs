/*
 * Default weapon whose ammunition never runs out: it always reports 999 rounds and always has
 * projectiles, and each shot spawns one laser.
 */
using Game.Logic.Entities;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Weapons
{

	public class Pistol : Weapon
	{

		public override Type type
		{
			get
			{
				return Weapon.Type.Pistol;
			}
		}

		public override bool hasProjectiles
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Only the getter is overridden, so the base setter still runs when Shoot decrements.
		/// Reads always return 999, so the count reaching zero never comes from shooting.
		/// </summary>
		public override int numberOfProjectiles
		{
			get
			{
				return 999;
			}
		}

		/// <summary>
		/// A Resources path, looked up by whatever displays the weapon icon.
		/// </summary>
		public override string GetWeaponSpriteIcon()
		{
			return "Sprites/Weapons/pistol_icon";
		}

		/// <summary>
		/// Shoots one bullet from here
		/// </summary>
		/// <param name="direction"></param>
		/// <returns></returns>
		public override List<GameObject> Shoot(Quaternion direction)
		{
			// Decrements projectiles
			base.Shoot(direction);
			// Create prefab
			Object laserPrefab = Resources.Load("Entities/Projectiles/Laser", typeof(GameObject));
			// Instantiate
			GameObject projectile1 = InstantiateProjectile(laserPrefab, direction);
			// Return 
			return new List<GameObject> { projectile1 };
		}

	}

}
