/*
 * Base for weapons held in the tray. It keeps an ammunition count and raises outOfProjectilesEvent
 * when the count is set to exactly zero. Static factories map a Weapon.Type or a picked-up
 * WeaponEntity to a concrete subclass. InstantiateProjectile spawns shots at the player's turret.
 * Subclasses override Shoot, call the base version to spend a round, and then create their
 * projectiles.
 */
using System.Collections.Generic;
using Game.Logic.Entities;
using Game.Logic;
using UnityEngine;
using Game.Utils;

namespace Game.Weapons
{

	/// <summary>
	/// Base class for all weapons (ingame)
	/// Is held by the {WeaponTray}.
	/// Please use the {WeaponTray} :).
	/// </summary>
	public abstract class Weapon
	{

		/// <summary>
		/// Amount of projectiles current left.
		/// </summary>
		private int _numberOfProjectiles;

		/// <summary>
		/// Returns the type of projectile.
		/// </summary>
		public virtual Type type
		{
			// None is reported only by subclasses that do not override this; the factories never
			// construct such a weapon.
			get
			{
				return Weapon.Type.None;
			}
		}

		/// <summary>
		/// Amount of projetiles left.
		/// </summary>
		public virtual int numberOfProjectiles
		{
			get
			{
				return _numberOfProjectiles;
			}
			set
			{
				_numberOfProjectiles = value;
				// Fires only on an exact match with 0, so a decrement from 1 triggers it but later
				// decrements into negatives do not.
				if (_numberOfProjectiles == 0 && this.outOfProjectilesEvent != null)
					this.outOfProjectilesEvent.Invoke(this);
			}
		}

		/// <summary>
		/// Whether there are projectiles left.
		/// </summary>
		public virtual bool hasProjectiles
		{
			get
			{
				return this.numberOfProjectiles > 0;
			}
		}

		/// <summary>
		/// Weapons priority...meant for the
		/// weapons display to show the best weapon.
		/// </summary>
		public virtual int priority
		{
			// Default ranking for the tray's descending sort; higher values move to the front.
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Creates new projectiles.
		/// Can be overriden in child class.
		/// </summary>
		/// <param name="direction">Where shot, its quaternion</param>
		/// <returns>A list with the shot projectiles</returns>
		public virtual List<GameObject> Shoot(Quaternion direction)
		{
			// One round per call, however many projectiles the override creates.
			this.numberOfProjectiles--;
			return new List<GameObject>();
		}

		/// <summary>
		/// Inits this instance from another instance.
		/// </summary>
		/// <param name="initfrom"></param>
		public void Set(WeaponEntity initfrom)
		{
			// When the entity's amount is 0, the event finds no subscriber, because the tray
			// attaches its listener only after creation.
			numberOfProjectiles = (int)initfrom.projectilesAmount;
		}

		// DELEGATE EVENTS

		/// <summary>
		/// Delegate event handle
		/// </summary>
		public event OutOfProjectilesEvent outOfProjectilesEvent;


		// STATIC METHODS

		/// <summary>
		/// Tries to create a weapon from an class
		/// </summary>
		/// <param name="createfrom"></param>
		/// <param name="weapon"></param>
		/// <returns></returns>
		public static bool TryCreateWeapon(WeaponEntity createfrom, out Weapon weapon)
		{
			// An unknown type returns false with weapon set to null, and no sound plays.
			if (!TryCreateWeapon(createfrom.weaponType, out weapon))
				return false;
			// Init from another
			weapon.Set(createfrom);

			AudioController.PickUpObject();

			// Return true
			return true;
		}

		/// <summary>
		/// Tries to create a weapon from an type.
		/// Returns true if succedded, false otherwise.
		/// </summary>
		/// <param name="type">Type to define</param>
		/// <param name="weapon">The output weapon pointer to the newly created weapon</param>
		/// <returns>True or false depending on the results</returns>
		public static bool TryCreateWeapon(Weapon.Type type, out Weapon weapon)
		{
			// The out parameter must be assigned on every path, so a failed lookup still yields
			// null.
			weapon = null;
			switch(type)
			{
				case Type.Pistol:
					weapon = new Pistol();
					break;
				case Type.Shotgun:
					weapon = new Shotgun();
					break;
				// None and any unlisted byte value fall here.
				default:
					return false;
			}
			return true;
		}

		// PROTECTED STATIC

		/// <summary>
		/// Just a overlay that instantiates the projectile from the gun
		/// with the direction.
		/// </summary>
		/// <param name="prefab"></param>
		/// <param name="direction"></param>
		/// <returns></returns>
		protected static GameObject InstantiateProjectile(Object prefab, Quaternion direction)
		{
			// Every projectile starts at the shared turret position; the weapon does not supply a
			// position of its own.
			// The "as" cast gives null if the loaded asset is not a GameObject.
			return Object.Instantiate(prefab, Player.turret.position, direction) as GameObject;
		}

		/// <summary>
		/// A weapon can be of multiple types.
		/// This enum will holds all the types.
		/// </summary>
		public enum Type : byte
		{
			/// <summary>
			/// Backed by a byte, so None is 0, Pistol 1 and Shotgun 2.
			/// </summary>
			None,
			Pistol,
			Shotgun
		}

		public abstract string GetWeaponSpriteIcon();

	}

}
