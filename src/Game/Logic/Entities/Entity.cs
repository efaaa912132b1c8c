using UnityEngine;
using Game.Weapons;

namespace Game.Logic.Entities
{
	/// <summary>
	/// Base class for game entities - players, monsters, etc.
	/// </summary>
	[RequireComponent (typeof(Collider))]
	public class Entity : MonoBehaviour
	{
		// general
		public int index;
		public Spawner spawner;
		public float maxHealth;
		private bool _destroyed;
		private bool _killed;

		public float maxSpeed = 5.0f;
		public uint value = 15;

		// special
		[SerializeField]
		private float _currentHealth = 1.0f;
		public float currentHealth
			{
				get
					{
						return _currentHealth;
					}
				protected set
					{
						_currentHealth = value;
					}
			}
		public float hoverHeight = 1.0f;

		#region public metods
		//Event executed when entity dies
		public event OnEntityDied onEntityDiedEvent;
		public event OnEntityHealth onEntityGetDamageEvent;
		public event OnEntityHealth onEntityGetHealthEvent;

		public virtual bool paused { get; set; }

		/// <summary>
		/// Initializes entity
		/// </summary>
		public void Start ()
			{
				//Adjust hoover HEIGHT
				RaycastHit hit;
				if (Physics.Raycast (transform.position, Vector3.down, out hit))
					{
						Vector3 hoverPosition = hit.point;
						hoverPosition.y += hoverHeight;
						transform.position = hoverPosition;
					}

				//Subscribe on event
				onEntityDiedEvent += Delete; //Delete after death
				paused = false;
				OnStart ();
			}

		public void OnTriggerEnter (Collider col)
			{
				Projectile projectile = col.gameObject.GetComponent<Projectile> ();

				if (projectile != null) {
						OnProjectileCollision (projectile);
					return;
					}

				if (col.name == Player.InGameName) {
						OnPlayerCollision ();
						return;
					}

				}

		/// <summary>
		/// Delete entity
		/// </summary>
		public void Delete ()
			{
				OnDelete ();
				if (spawner != null)
					spawner.ReleaseEntity (this);
				if (_destroyed == false) {
					_destroyed = true;
					Destroy (gameObject);
					}
			}

		/// <summary>
		/// Called when GameObject is destroyed.
		/// </summary>
		private void OnDestroy ()
			{
				//Delete
				if (!_destroyed) {
					_destroyed = true;
					Delete ();
				}
				StopAllCoroutines (); //Must stop coroutine or they could try to get fields of destroyed entities
			}

		/*
         *	Marks entity as dead
         */

		public void Kill ()
			{
				// if already killed, leave the function
				// this is to prevent the case of multiple collisions with projectiles
				// continiously calling this function
				if (_killed)
					return;
				_killed = true;
				OnKill ();
				if (onEntityDiedEvent != null)
					onEntityDiedEvent ();
			}

		/// <summary>
		/// Damage an entity by dmg
		/// </summary>
		/// <param name="dmg">amount of damage</param>
		public void Damage (float dmg)
			{
				OnDamage (dmg);
				if (currentHealth <= 0)
					{
						Kill ();
					}
			}

		/// <summary>
		/// Heal an entity by heal
		/// </summary>
		/// <param name="heal">amount of healing</param>
		public void Heal (float heal)
			{
				OnHeal (heal);
				if (currentHealth > maxHealth)
					{
						currentHealth = maxHealth;
					}
			}

		/// <summary>
		/// Set entity values
		/// </summary>
		/// <param name="es">Entity Settings.</param>
		public virtual void Set (EntitySetter es)
			{
				maxHealth = currentHealth = es.health;
				maxSpeed = es.maxSpeed;
				value = es.value;
			}
		#endregion
		#region protected methods
		protected virtual void OnStart ()
			{
				if (spawner == null) {
						Debug.LogWarning ("Reference to spawner not initialized during the creation of \"" + transform.name + "\" entity.");
						return;
					}
				//Spawn entity
				spawner.RegisterEntity (this);
			}

		protected virtual void OnDelete ()
			{
			}

		protected virtual void OnKill ()
			{
			}

		protected virtual void OnDamage (float dmg)
			{
				currentHealth -= dmg;
				if (onEntityGetDamageEvent != null)
					onEntityGetDamageEvent ();
			}

		protected virtual void OnHeal (float heal)
			{
				currentHealth += heal;
				if (onEntityGetHealthEvent != null)
					onEntityGetHealthEvent ();
			}

		protected virtual void OnProjectileCollision (Projectile projectile)
			{
			}

		protected virtual void OnPlayerCollision ()
			{
			}
		#endregion
	}
}
