/*
 * Runs the one player craft. Awake registers it in static fields (instance, body, turret) that
 * enemies read and renames its object; OnDelete clears them, and a second copy destroys itself.
 * Each frame it aims the turret at the input's look point and sinks when no floor lies below.
 * Movement comes either from local input as force or from network updates as set position and
 * velocity, and both tilt the thruster and set its light's intensity. Death notifies the network
 * or stops the host instead of deleting the player, and shields are added or extended as child
 * ShieldPowerup objects.
 */
using UnityEngine;
using Game.Weapons;
using Game.Gadgets;
using Game.Network;
using Game.Utils;

namespace Game.Logic.Entities {
    [RequireComponent(typeof(Rigidbody))]
    public class Player : Entity {

        ////////////////////////////////////////////////////////////////////////
        // Private data
        /////////////////////////////////////////////////////////////////////////
        private static Player _singleton;
        private Transform _thruster;
        private Light _thrusterEngine;
        private SphereCollider noSpawnRadiusCollider;

        ////////////////////////////////////////////////////////////////////////
        // Static variables
        ////////////////////////////////////////////////////////////////////////
        /// <summary>
        ///     Player GameObject.
        /// </summary>
        public static GameObject instance = null;
        /// <summary>
        ///     Player rigidbody.
        /// </summary>
        public static Rigidbody body;
        /// <summary>
        ///     Player turret.
        /// </summary>
        public static Transform turret;
        /// <summary>
        ///     Player in game name.
        /// </summary>
        public const string InGameName = "PlayerEntity";

        /// <summary>
        ///     Aiming plane.
        /// </summary>
        public static Plane aimPlane {
            get {
                Vector3 pos = (turret == null) ? Vector3.zero : turret.position;
                return new Plane(Vector3.up, pos);
            }
        }

        /// <summary>
        ///     Singleton instance.
        /// </summary>
        public static Player singleton {
            get {
                return _singleton;
            }
        }


        /// <summary>
        /// Clears the shared statics only when this object is the registered instance, so a
        /// destroyed duplicate leaves them alone.
        /// </summary>
        private void DestroySingleton() {
            if (_singleton == this) {
                _singleton = null;
                instance = null;
                body = null;
                turret = null;
            }
        }
        private void AwakeSingleton() {
            if (_singleton != null && _singleton != this) {
                Destroy(gameObject);
                Debug.LogWarning("Beware, attempted to create second instance of singleton class");
            } else {
                _singleton = this;
                instance = gameObject;
                // Entity.OnTriggerEnter recognizes the player by this name.
                instance.name = InGameName;
                body = GetComponent<Rigidbody>();
                turret = transform.Find("Turret_pivot");

                if (turret == null) {
                    Debug.LogWarning("Unable to find Turret on player.");
                    // Without a Turret_pivot child, the root transform is used for aiming.
                    turret = instance.transform;
                }
            }
        }

        private void Awake() {
            AwakeSingleton();
        }

        /// <summary>
        /// Does not call the base OnStart, so the player never registers with a spawner; removing
        /// Delete from the died event keeps Kill from destroying it.
        /// </summary>
        protected override void OnStart() {
            // player can't die
            onEntityDiedEvent -= Delete;

            // find radius of the sphere for aquired gadget during the level
            noSpawnRadiusCollider = GetComponentInChildren<SphereCollider>();

            // Expects the thruster as the first child and its Light on the thruster's first child;
            // SetTilt uses both.
            _thruster = transform.GetChild(0);
            _thrusterEngine = _thruster.GetChild(0).GetComponent<Light>();
            paused = false;
        }

        private void Update() {
            // rotate "turret" by move of the cursor
            turret.LookAt(GameInput.singleton.looksAt);

            // gravity so player wouldn't fall over near-the-ground objects
            Vector3 pos = transform.position;
            RaycastHit floorHit;
            // Triggers are ignored; with no solid floor below, the player sinks 5 units per
            // second.
            if (Physics.Raycast(pos, Vector3.down, out floorHit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)) {
            } else {
                pos.y -= Time.deltaTime * 5;
            }

            transform.position = pos;
        }

        protected override void OnDelete() {
            DestroySingleton();
        }
        public void OnSceneLoaded() {
        }

        /// <summary>
        /// Dying ends the session rather than deleting the player object.
        /// </summary>
        protected override void OnKill() {
            if (Game.Network.Controller.singleton != null) {
                Game.Network.Controller.singleton.ClientSendInterrupt(Game.Network.GameInterrupt.Died);
            } else {
                Manager.singleton.StopHost();
            }
        }

        private void SetTilt(Vector2 tilt)
            {
            // mag is taken before normalizing, so angles cap at 20 degrees while the light keeps
            // growing: 0.5 gives intensity 5.5 and 1.5 gives 10.5.
            float mag = tilt.magnitude;
            if(mag > 1f)
                tilt = tilt.normalized;
            Vector3 eulerAngles = new Vector3(tilt.y * 20, 0f, tilt.x * -20);
            _thruster.rotation = Quaternion.Euler(eulerAngles);
            _thrusterEngine.intensity = Mathf.LerpUnclamped(3f, 8f, mag);
			}

		/// <summary>
		/// Set Movement from MovementUpdate class. When receiving input from network, for example.
		/// </summary>
		/// <param name="move"></param>
		public void SetMovement(MovementUpdate move) {
			// Network updates overwrite position and velocity directly rather than applying force.
			body.position = move.position;
			body.velocity = move.velocity;
			SetTilt(move.tilt);
			}

        /// <summary>
        /// Set Movement from values of direction by user controller.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="deltatime"></param>
        public void SetMovement(Vector2 direction, float deltatime)
            {
            SetTilt(direction);
            if(direction.magnitude > 1f)
                    direction = direction.normalized;
            // Direction (1, 0) with mass 2, maxSpeed 5 and deltatime 0.02 gives a force of 0.2
            // along world x; input y maps to world z.
            direction *= body.mass * maxSpeed * deltatime;
            body.AddForce(new Vector3(direction.x, 0, direction.y));
            }

        public void AddShieldForDuration(float duration)
            {
            // A shield already on the player only gains time; no second shield is created.
            Game.Entities.ShieldPowerup shield = GetComponentInChildren<Game.Entities.ShieldPowerup>();
            if(shield != null)
                {
                shield.activeTime += duration;
                return;
                }

            GameObject shieldPrefab = Resources.Load(Game.Entities.ShieldPowerup.PREFAB_NAME) as GameObject;

            GameObject shieldObject = Instantiate(shieldPrefab, transform.position, Quaternion.identity);
            shieldObject.transform.parent = gameObject.transform;
            // The new shield follows the player as a child and starts its grow animation on its
            // first Update.
            shieldObject.GetComponent<Game.Entities.ShieldPowerup>().activeTime = duration;
            }

        /// <summary>
        /// World-space half-width of that sphere's bounds.
        /// </summary>
        public float noSpawnRadius { get { return noSpawnRadiusCollider.bounds.extents.x; } }
		// methods end
	}

}
