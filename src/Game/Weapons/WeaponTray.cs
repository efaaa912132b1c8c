/*
 * Per-player collection of weapons, kept as a singleton. The front of the list is the active
 * weapon. Picking up a known weapon type adds to that weapon's ammunition, and a new type is added
 * and subscribed to its out-of-ammo event. After a pickup or an emptied weapon the list is
 * re-sorted by priority, descending. Start seeds the tray with a pistol. Awake must run before
 * other code reads singleton.
 */
using Game.Logic.Entities;
using Game.Weapons;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Weapons
{

	/// <summary>
	/// The tray (on the players back) holds all the weapons the player
	/// has acquired over the way. The user can select amongst one of thoses
	/// weapons, and the selected weapon will always be the one first in the list,
	/// for example, if my tray holds [Pistol, Bow], Pistol would be selected..
	/// </summary>
	public class WeaponTray : MonoBehaviour
	{

		public event WeaponAdded onWeaponAddedEvent;

		public const string InGameName = "WeaponTray";

		/// <summary>
		/// Returns the live list, but each sort replaces the list object, so a reference taken
		/// earlier stops tracking the tray.
		/// </summary>
		public List<Weapon> weapons { get
			{
				return this._weapons;
			}
		}

		/// <summary>
		/// The weapon on front
		/// </summary>
		public Weapon getActiveWeapon { get { return this._weapons[0]; } }
		
		// The tray holds all weapons in a list
		private List<Weapon> _weapons = new List<Weapon>();

		/// <summary>
		/// Returns the instance of this
		/// </summary>
		public static WeaponTray singleton { get { return _singleton; } }

		/// <summary>
		/// Should be called when destroyed
		/// </summary>
		protected void DestroySingleton()
		{
			if (_singleton == this)
				_singleton = null;
		}

		/// <summary>
		/// Should be called when start
		/// </summary>
		protected void AwakeSingleton()
		{
			// A second tray destroys its own GameObject, and the first instance stays registered.
			if (_singleton != null && _singleton != this)
			{
				Destroy(this.gameObject);
				Debug.LogWarning("Beware, attempted to create second instance of singleton class");
			}
			else
				_singleton = this;
		}

		/// <summary>
		/// Called when this component is initialized
		/// </summary>
		void Awake()
		{

			AwakeSingleton();

		}

		void OnDestroy()
		{
			DestroySingleton();
		}

		/// <summary>
		/// Called when the game starts, inits some stuff, most importantly,
		/// default weapon == pistol.
		/// </summary>
		void Start()
		{
			// Overload resolution picks the private Weapon overload here, which adds without
			// sorting; a single pistol needs no order.
			AddWeapon(new Pistol());
		}

		/// <summary>
		/// Tries to add a weapon to this players tray.
		/// </summary>
		/// <param name="inGameWeapon">The weapon to class</param>
		public void AddWeapon(WeaponEntity inGameWeapon)
		{
			Weapon weapon = null;
			if (Weapon.TryCreateWeapon(inGameWeapon, out weapon))
			{
				// The weapon does not exist yet
				if (_weapons.Find(w => w.GetType() == weapon.GetType()) == null)
					AddWeapon(weapon);
				else
					_weapons.Find(w => w.GetType() == weapon.GetType())
						.numberOfProjectiles += weapon.numberOfProjectiles;
			}
			// Order descending
			_weapons = _weapons.OrderByDescending(w => w.priority).ToList();
		}

		/// <summary>
		/// Sets the primary weapon.
		/// </summary>
		/// <param name="weapon"></param>
		public void SetActiveWeapon(Weapon weapon)
		{
			Weapon chosenWeapon;
			Weapon frontWeapon;
			// Find the new
			var frontIndex = 0;
			// A type not in the tray gives -1 here, and the indexer then throws.
			var chosenIndex = _weapons.FindIndex(w => w.GetType() == weapon.GetType());
			chosenWeapon = _weapons[chosenIndex];
			frontWeapon = _weapons[frontIndex];
			// Swaps the chosen weapon with the front one: [Shotgun, Pistol] becomes [Pistol,
			// Shotgun]. The next pickup or emptied weapon re-sorts by priority and undoes the
			// choice.
			_weapons[frontIndex] = chosenWeapon;
			_weapons[chosenIndex] = frontWeapon;
		}

		/// <summary>
		/// Called by weapons when they are out of projectiles
		/// </summary>
		/// <param name="emptyWeapon"></param>
		public void outOfProjectiles(Weapon emptyWeapon)
		{
			// The handler stays attached to the removed weapon, and list removal matches the
			// instance.
			_weapons.Remove(emptyWeapon);
			_weapons = _weapons.OrderByDescending(w => w.priority).ToList();
		}

		/// <summary>
		/// Internal add
		/// </summary>
		/// <param name="weapon"></param>
		private void AddWeapon(Weapon weapon)
		{
			// Add to array
			_weapons.Add(weapon);
			// Add listener
			weapon.outOfProjectilesEvent += outOfProjectiles;
			// Fires only for weapon types new to the tray, not when ammunition is merged.
			if (onWeaponAddedEvent != null)
				onWeaponAddedEvent(weapon);
		}

		private static WeaponTray _singleton = null;

	}

}
