/*
 * Per-player networked controller that runs at most one movement coroutine per player object. The
 * host's own player runs HostRoutine, a remote client's own player runs ClientRoutine, and the
 * server copy of a remote player runs ServerRoutine. The local player's instance claims the static
 * singleton, then binds the shared P2P message callbacks and input events once the game director
 * and player entity are found. On the host, every controller's direction is summed into the static
 * svrMovement, which moves the player entity and is reported back to clients. Shots are broadcast
 * and replayed on each peer under 64-bit projectile IDs, so a hit can destroy the same projectile
 * everywhere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Game.Utils;
using Game.Weapons;

namespace Game.Network {
	/// <summary>
	/// Controller for player/client-server communication
	/// </summary>
	public class Controller : NetworkBehaviour {
		#region parameters
		/// <summary>Player index, also used by clients to tag projectiles</summary>
		[SyncVar]
		public int index;
		/// <summary>
		/// Found by object name in DelayedStart and null until then.
		/// </summary>
		public Logic.GameMode gameDirector;
		#endregion

		#region Singleton data and code
		/// <summary>
		/// Set only by the local player's controller in OnStartLocalPlayer; other controllers reach
		/// the shared events through it.
		/// </summary>
		private static Controller _singleton = null;
		public static Game.Network.Controller singleton { get { return _singleton; } }
		/// <summary>
		/// Only the instance holding the singleton clears it, and it also empties joinedPlayers so
		/// the next session starts with no stale entries.
		/// </summary>
		protected void DestroySingleton() {
			if (_singleton != this)
				return;
			_singleton = null;


			joinedPlayers.Clear();
		}
		protected void AwakeSingleton() {
			// A second local controller destroys its own game object instead of replacing the
			// first.
			if (_singleton != null && _singleton != this) {
				GameObject.Destroy(gameObject);
				Debug.LogWarning("Beware, attempted to create second instance of singleton class");
			} else
				_singleton = this;
		}
		#endregion

		#region Public network interface
		/// <summary>Dictionary of connection indexes and their controllers, kept by host to transmit messages.</summary>
		public static Dictionary<int, Controller> joinedPlayers = new Dictionary<int, Controller>();
		/// <summary>Add scores message</summary>
		public static P2PMessage<uint> addScore = new P2PMessage<uint>(true, -1);
		/// <summary>Distributed shot action message</summary>
		public static P2PMessage<DistShot> distShooter = new P2PMessage<DistShot>(true, -1);
		/// <summary>Unique ID of the proejctile that has collided with for destroying it</summary>
		public static P2PMessage<long> distHitter = new P2PMessage<long>(false, -1);
		/// <summary>Message containing player position, velocity and movement</summary>
		public static P2PMessage<MovementUpdate> moveUpdate = new P2PMessage<MovementUpdate>(false, -1);
		/// <summary>
		/// With -1 every message here takes the next auto-assigned ID, so the IDs depend on the
		/// order these static fields are initialized.
		/// </summary>
		public static P2PMessage<GameInterrupt> gameInterrupt = new P2PMessage<GameInterrupt>(true, -1);
		#endregion

		#region Host communication data
		/// <summary>
		/// Host-side sum of every controller's _movement, kept current by SetMoveVector, e.g. host
		/// (0,1) plus one client (1,0) gives (1,1).
		/// </summary>
		private static Vector2 svrMovement = Vector2.zero;
		/// <summary>
		/// Also passed to SetMovement as the time step of each host tick.
		/// </summary>
		private const float hostMoveUpdatePeriod = 0.04f; // 25 Hz; allows for easier lag calculation
		#endregion

		#region protected methods
		/// <summary>
		/// Period of ClientRoutine sends and ServerRoutine updates; ServerRoutine rereads it on
		/// every loop, so a new value applies from the next wait.
		/// </summary>
		[SerializeField]
		private float _moveUpdatePeriod = 0.2f;

		/// <summary>
		/// A client's copy of another player is neither local nor server and starts no movement
		/// routine.
		/// </summary>
		private void Start() {
			StartCoroutine(DelayedStart());

			if (isServer && isLocalPlayer) {
				StartCoroutine(HostRoutine());
			} else if (isLocalPlayer) {
				StartCoroutine(ClientRoutine());
			} else if (isServer) {
				StartCoroutine(ServerRoutine());
			}
		}

		/// <summary>
		/// Waits until some local controller has claimed the singleton, because the added-event at
		/// the end is raised through it; if the director or player entity is missing, the client is
		/// stopped.
		/// </summary>
		IEnumerator DelayedStart() {
			yield return new WaitWhile(() => singleton == null);

			GameObject go = GameObject.Find(Logic.GameMode.InGameName);
			if (go != null)
				gameDirector = go.GetComponent<Logic.GameMode>();
			if (go == null || gameDirector == null || Logic.Entities.Player.instance == null) {
				Debug.LogError("Unable to find crucial components inside the game, disconnecting...");
				UnityEngine.Networking.NetworkManager.singleton.GetComponent<UnityEngine.Networking.NetworkManagerHUD>().manager.StopClient();
				yield break;
			}
			// Only the local controller binds the static callbacks and input handlers; every other
			// controller is recorded by index for RecalculateMovement, and Dictionary.Add throws
			// if that index is already present.
			if (isLocalPlayer) {
				addScore.SetCallback(gameDirector.score.Add);
				distShooter.SetCallback(Fire);
				distHitter.SetCallback(DestroyProjectileCallBack);
				moveUpdate.SetCallback(Logic.Entities.Player.singleton.SetMovement);
				// The host handler receives the sender's index so it can reply; the client handler
				// only applies the interrupt.
				if (isServer)
					gameInterrupt.SetCallback(ServerHandleInterrupt);
				else
					gameInterrupt.SetCallback(ClientHandleInterrupt);

				GameInput.singleton.onPrimaryFire += PrimaryFire;
				GameInput.singleton.onPause += PauseCB;
				GameInput.singleton.onUnPause += UnPauseCB;

				gameDirector.Launch();
			} else
				joinedPlayers.Add(index, this);
			
			// Subscribers attach to the singleton's event, so they hear about every controller,
			// local or remote.
			ControllerAdded cb = singleton.onControllerAddedEvent;
			if (cb != null)
				cb(this);
		}

		#region Host coroutines
		private Vector2 QueryMovement() {
			return GameInput.singleton.moveAt;
		}

		/// <summary>
		/// Sends only on change, but every 250th tick forces a send; at the default 0.2 s that is
		/// every 50 s.
		/// </summary>
		IEnumerator ClientRoutine() {
			int i = 0;
			while (true) {
				yield return new WaitForSeconds(_moveUpdatePeriod);
				if (++i < 250) // periodically force update movement
					ClientMovement();
				else {
					i = 0;
					ClientMovement(true);
				}
			}
		}
		/// <summary>
		/// Input longer than 1 is normalized, e.g. (1,1) becomes about (0.707,0.707); an unchanged
		/// value is skipped unless forced.
		/// </summary>
		private void ClientMovement(bool force = false) {
			Vector2 fwd = QueryMovement();
			if (fwd.magnitude > 1.0f)
				fwd = fwd.normalized;

			if (_movement == fwd && !force)
				return;

			// On the host the command runs locally and SetMoveVector has already stored fwd; on a
			// client _movement only records the last value sent.
			CmdMove(fwd);
			_movement = fwd;
		}

		[Command(channel = 1)]
		void CmdMove(Vector2 move) {
			SetServerMoveVector(move);
		}

		[Command]
		void CmdRequestUpdatePeriod(float seconds) {
			// Ignored for the host's own controller; otherwise the value is clamped, e.g. 0.05
			// becomes 0.2 and 5 becomes 2.
			if (isLocalPlayer) return;
			_moveUpdatePeriod = Mathf.Clamp(seconds, 0.2f, 2.0f);
		}
		
		/// <summary>
		/// The index argument is unused. The update is a delta: the old contribution leaves the sum
		/// and the new one enters, e.g. sum (1,1) with this controller going from (1,0) to (0,0)
		/// gives (0,1). Calling it with no vector removes the contribution.
		/// </summary>
		[System.Obsolete("Use better named SetServerMoveVector() instead.")]
		public void SetMoveVector(int index, Vector2 move=default(Vector2)) {
			svrMovement -= _movement;
			_movement = move;
			svrMovement += _movement;
		}

		public void SetServerMoveVector(Vector2 move=default(Vector2)) {
			SetMoveVector(0, move);
		}

		/// <summary>
		/// Runs on the server copy of a remote player and sends that player the shared body's state
		/// and the current direction sum.
		/// </summary>
		IEnumerator ServerRoutine() {
			Rigidbody body = Logic.Entities.Player.instance.GetComponent<Rigidbody>();
			while (true) {
				yield return new WaitForSeconds(_moveUpdatePeriod);
				Controller.moveUpdate.Send(index, new MovementUpdate(body.position, body.velocity, svrMovement));
			}
		}

		/// <summary>
		/// Rebuilds the sum from scratch, discarding any rounding built up by the incremental add
		/// and subtract in SetMoveVector; it needs the singleton to be set.
		/// </summary>
		private static void RecalculateMovement() {
			svrMovement = singleton._movement;
			foreach (var c in joinedPlayers.Values)
				svrMovement += c._movement;
		}

		/// <summary>
		/// Resyncs the sum every 1000 ticks, which is 40 s at 25 Hz. Each tick samples the host's
		/// own input, which ClientMovement applies locally, then drives the player with the total.
		/// </summary>
		IEnumerator HostRoutine() {
			Logic.Entities.Player player = Logic.Entities.Player.singleton;
			int i = 0;

			while (true) {
				if (++i > 1000) {
					RecalculateMovement();
					i = 0;
				}
				yield return new WaitForSeconds(hostMoveUpdatePeriod);
				ClientMovement();
				player.SetMovement(svrMovement, hostMoveUpdatePeriod);
			}
		}
		#endregion
		#endregion

		#region Events
		public event ControllerAdded onControllerAddedEvent;
		public event ControllerRemoved onControllerRemovedEvent;
		#endregion

		/// <summary>
		/// Claiming the singleton here lets DelayedStart on every controller pass its wait; the
		/// player is then tinted by this controller's index.
		/// </summary>
		public override void OnStartLocalPlayer() {
			AwakeSingleton();
			var painter = Logic.Entities.Player.instance.GetComponent<Painter>();
			if (painter == null) {
				Debug.LogWarning("Player entity does not have a Painter component, using default color");
				return;
			}
			painter.SetColor(AssignColor(index));
		}

		/// <summary>
		/// Input handlers are removed and this controller's share of svrMovement is zeroed. The
		/// removed event is raised before the singleton itself is cleared.
		/// </summary>
		private void OnDestroy() {
			if (isLocalPlayer && GameInput.singleton != null) {
				GameInput.singleton.onPrimaryFire -= PrimaryFire;
				GameInput.singleton.onPause -= PauseCB;
				GameInput.singleton.onUnPause -= UnPauseCB;
			}
			StopAllCoroutines();
			SetServerMoveVector();
			joinedPlayers.Remove(index);
			if (singleton == null)
				return;
			ControllerRemoved cb = singleton.onControllerRemovedEvent;
			if (cb != null)
				cb(this);

			DestroySingleton();
		}

		#region Distributed network messages
		/// <summary>
		/// This controller's current direction: the last value applied on the server, or the last
		/// value sent on a client.
		/// </summary>
		private Vector2 _movement = Vector2.zero;
		
		/// <summary>
		/// Projectiles by 64-bit ID, filled by RegisterProjectile and used to destroy a projectile
		/// when a hit message arrives.
		/// </summary>
		private Dictionary<long, Projectile> _activeProjectiles = new Dictionary<long, Projectile>();

		#region projectile distribution
		public void PrimaryFire() {
			Fire(Logic.Entities.Player.turret.rotation);
		}

		/// <summary>Broadcasts the shot and fires it locally</summary>
		/// <param name="dir">Direction of the shot</param>
		public void Fire(Quaternion dir) {
			// The shooter uses its live active weapon; peers rebuild a weapon from the weapon type
			// carried in ds.
			Weapon wep = WeaponTray.singleton.getActiveWeapon;

			DistShot ds = new DistShot(index, wep.type, dir);
			distShooter.Broadcast(ds);
			Fire(index, wep, ds);
		}

		/// <summary>Called by the message distributor after network update</summary>
		/// <param name="who">Index of the sender</param>
		/// <param name="what">Serializable class containing all shot information</param>
		private void Fire(int who, DistShot what) {
			// Shots with an unknown weapon type are dropped, and replayed weapons always fire 2
			// projectiles.
			Weapon wep;
			if (!Weapon.TryCreateWeapon(what.weaponType, out wep))
				return;

			wep.numberOfProjectiles = 2;
			Fire(who, wep, what);
		}

		/// <summary>Summons shot of each projectile locally</summary>
		/// <param name="wep">Local clone of a weapon used for shooting</param>
		/// <param name="ds">Serializable information about the shot</param>
		private void Fire(int shooter, Weapon wep, DistShot ds) {
			// Each projectile's ID puts the shooter index in the high 32 bits and the shot's
			// counter in the low bits, e.g. shooter 2 with counter 5 gives 0x0000000200000005.
			List<GameObject> projectiles = wep.Shoot(ds.directionFired);

			foreach (var p in projectiles) {
				var info = p.GetComponent<Projectile>();
				if (info == null) {
					Debug.LogError("Projectile prefab does not contain Projectile component");
					GameObject.Destroy(p);
					// A projectile without the component stops the remaining projectiles of this
					// shot.
					return;
				}
				// this is unique, since
				// - shooter is index from connection array
				// - shot that has just occured is unique by DistShot.GetNextProjectileId()
				long uid = (((long)shooter) << 32) | ds.GetNextProjectileID();
				info.projectileID = uid;
				p.GetComponent<Rigidbody>().velocity = p.transform.forward * info.speed;

				// Every projectile is destroyed after its ttl seconds unless a hit removes it
				// earlier.
				GameObject.Destroy(p, info.ttl);
			}
		}

		/// <summary>Ads projectile to a registry; called by projectiles just created</summary>
		/// <param name="p">New projectile</param>
		public void RegisterProjectile(Projectile p) {
			// The indexer replaces any entry with the same ID instead of throwing.
			_activeProjectiles[p.projectileID] = p;
		}

		/// <summary>Removes projectile from the registry; called by projectiles about to destroy</summary>
		/// <param name="p">New projectile</param>
		public void UnRegisterProjectile(Projectile p) {
			if (!_activeProjectiles.Remove(p.projectileID))
				Debug.LogWarning("Attempted to remove non-existent projectile.");
		}

		/// <summary>Destroys projectile locally</summary>
		/// <param name="pid">Projectile UID</param>
		private void DestroyProjectileCallBack(long pid) {
			// Unknown IDs are ignored, such as a projectile that has already expired.
			Projectile p;
			if (_activeProjectiles.TryGetValue(pid, out p))
				GameObject.Destroy(p.gameObject);
		}
		#endregion


		#region Interrupt routines
		private void ClientHandleInterrupt(GameInterrupt interrupt) {
			if (gameDirector != null)
				gameDirector.Interrupt(interrupt);
		}

		/// <summary>
		/// When there is no game director, the sender is answered with UnableToSet.
		/// </summary>
		private void ServerHandleInterrupt(int index, GameInterrupt interrupt) {
			if (gameDirector == null)
				gameInterrupt.Send(index, GameInterrupt.UnableToSet);
			else
				gameDirector.Interrupt(index, interrupt);
		}

		/// <summary>Broadcasts host interrupt to all clients.</summary>
		/// <param name="interrupt">World interrupt</param>
		public static void ServerBroadcastInterrupt(GameInterrupt interrupt) {
			// Runs only on the server with a local controller; after broadcasting, the host also
			// applies the interrupt itself.
			if (singleton == null || !Manager.isServer)
				return;

			gameInterrupt.Broadcast(interrupt);
			singleton.ClientHandleInterrupt(interrupt);
		}

		/// <summary>Sends interrupt to the host or handles it, in case we are one.</summary>
		/// <param name="interrupt">World interrupt</param>
		public void ClientSendInterrupt(GameInterrupt interrupt) {
			// Index 1 is treated as the host, since AddPlayer sets index to connectionId + 1.
			if (index == 1)
				ServerHandleInterrupt(1, interrupt);
			else
				gameInterrupt.Send(1, interrupt);
		}

		private void PauseCB() {
			ClientSendInterrupt(GameInterrupt.Pause);
		}

		private void UnPauseCB() {
			ClientSendInterrupt(GameInterrupt.UnPause);
		}
		#endregion
		#endregion

		#region Player colors and indexes
		/// <summary>
		/// Slot 0 is the fallback color, so maxPlayers is 5.
		/// </summary>
		public static readonly Color[] playerColors = new Color[] {
			Color.clear, // actually null
			Color.red,
			Color.green,
			Color.blue,
			Color.yellow,
			Color.black
		};

		/// <summary>
		/// Index 0 is valid and also returns the clear fallback.
		/// </summary>
		public static Color AssignColor(int index) {
			if (IsValidIndex(index))
				return playerColors[index];
			Debug.Log("Error getting color, invalid user index " + index + ".");
			return playerColors[0];
		}

		/// <summary>
		/// Valid indexes run from 0 to 5 inclusive.
		/// </summary>
		public static bool IsValidIndex(int index) {
			return index >= 0 && index <= maxPlayers;
		}

		public static int maxPlayers { get { return playerColors.Length - 1; } }
		#endregion
	}
}
