/*
 * Base component for spawned shots. Setting projectileID is the main entry: it re-registers the
 * projectile with Controller, extracts the shooter index from the id's top byte, and setting that
 * index repaints the object through a parent Painter before the OnIndexChanged hook runs.
 * DeleteNetwork announces the removal to other peers before destroying the object, and OnDestroy
 * deregisters it.
 */
using Game.Logic;
using Game.Network;
using UnityEngine;
using Game.Utils;

namespace Game.Weapons
{
	/// <summary>
	/// Generic class for a projectile
	/// </summary>
	public abstract class Projectile : MonoBehaviour
	{

		/// <summary>
		/// Amount of damage the projectile makes on impact.
		/// </summary>
		public float damage;

		/// <summary>
		/// How fast the projectile travels
		/// </summary>
		public float speed;

		/// <summary>
		/// Projectile time to live in seconds.
		/// Also make sure the child class use this param,
		/// it is not automatically handled by the parent.
		/// </summary>
		public float ttl;

		/// <summary>
		/// The current collider index of the projectile
		/// </summary>
		private int _index;

		/// <summary>
		/// Full id of the projectile
		/// </summary>
		private long _projectileID;

		/// <summary>
		/// The collider index of the projectile
		/// </summary>
		public int index
		{
			get
			{
				return this._index;
			}
			set
			{
				// The old value is kept so the hook can compare it with the new one after the
				// projectile has been painted.
				int was = this._index;
				this._index = value;
				this.Paint();
				this.OnIndexChanged(was);
			}
		}

		/// <summary>
		/// Assigns an id to the projectile.
		/// The id holds quite a few informations.
		/// </summary>
		public long projectileID
		{
			set
			{
				// An id of 0 means never registered, so the unregister happens only when an
				// earlier id is replaced.
				if (_projectileID != 0)
					Controller.singleton.UnRegisterProjectile(this);
				this._projectileID = value;
				// Takes bits 24–31 as a signed byte, the player slot in a DistShot id; 0x02000501
				// gives index 2.
				index = (sbyte)(value >> 3 * 8);
				// Register
				Controller.singleton.RegisterProjectile(this);
			}
			get
			{
				return _projectileID;
			}
		}

		/// <summary>
		/// Which player shot it
		/// </summary>
		public int player
		{
			get
			{
				return (int)(_projectileID >> 4 * 8);
			}
		}

		/// <summary>
		/// Color of the shooter
		/// </summary>
		public Color color
		{
			get
			{
				return Controller.AssignColor(index);
			}
		}

		/// <summary>
		/// Overridible function.
		/// Invoked when the index is changed.
		/// </summary>
		/// <param name="oldindex"></param>
		protected virtual void OnIndexChanged(int oldindex) { }

		// Play Sound when spawned
		private void Awake()
		{
			AudioController.PlayerShoot();
		}

		/// <summary>
		/// Paints the projectile
		/// </summary>
		private void Paint()
		{
			// An invalid index leaves the previous colour in place and only logs.
			if (!Controller.IsValidIndex(this.index))
			{
				Debug.LogError("Attempting to assign invalid index to projectile");
				return;
			}
			// Searches this object and its parents, so the Painter may sit on the projectile's
			// root.
			var painter = GetComponentInParent<Painter>();
			if (painter == null)
			{
				Debug.LogError("Projectile entity does not have a painter");
				return;
			}
			painter.SetColor(Controller.AssignColor(index));
		}


		/// <summary>
		/// Explicitly tells all clients and listeners to delete this.
		/// </summary>
		public void DeleteNetwork()
		{
			// Broadcasts before Destroy, while the id can still be read.
			Controller.distHitter.Broadcast(this.projectileID);
			Destroy(gameObject);
		}

		public void OnDestroy()
        {
			// Skips deregistration when no Controller instance exists.
			if (Controller.singleton != null)
				Controller.singleton.UnRegisterProjectile(this);

		}

	}

}
