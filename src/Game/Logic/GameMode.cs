/*
 * Abstract base for a level's rules, kept as one scene-wide instance. Awake registers the
 * singleton and calls OnAwake. Start moves the player to a spawn point and fetches the Score.
 * Launch subscribes to network, score and exit events before calling the subclass's OnLaunch.
 * Spawners and entities register through RegisterSpawner and AddEntity, which forward to
 * overridable hooks. Pause and UnPause stop and resume time, spawners, entities, input and audio
 * together, and OnDestroy tears everything down with the hooks suppressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.Utils;

namespace Game.Logic {
	public abstract class GameMode : MonoBehaviour {
		public const string InGameName = "GameDirector";
		
		public List<GameObject> spawnPoints = new List<GameObject>();
		/// <summary>
		/// Static, so it is shared by every GameMode and outlives any single instance; each
		/// PlacePlayer call advances it to the next spawn point.
		/// </summary>
		protected static int nextSpawnPointIndex = 0;

		public float dificulty = 1.0f;
		public string levelDescription;
		
		[HideInInspector] public Gadgets.Score score;

		protected static GameMode _singleton;
		public static GameMode singleton {
			get {
				return _singleton;
			}
		}

		/// <summary>
		/// Spawners currently running; filled by RegisterSpawner and emptied by ReleaseSpawner.
		/// </summary>
		protected HashSet<Spawner> _activeSpawners = new HashSet<Spawner>();
		public EntityList entityList = new EntityList();

		protected void DestroySingleton() {
			if(_singleton == this)
				_singleton = null;
		}

		protected void AwakeSingleton() {
			if(_singleton != null && _singleton != this) {
				GameObject.Destroy(gameObject);
				Debug.Log("Beware, attempted to create second instance of singleton class");
			} else
				_singleton = this;
		}

		public void RegisterSpawner(Spawner s) {
			_activeSpawners.Add(s);
			OnSpawnerCreated(s);
		}
		public void ReleaseSpawner(Spawner s) {
			if(s == null)
				return;
			// While the mode is being destroyed the hook is skipped, so subclasses do not react
			// during teardown, for example by starting new spawners.
			if(!finishing)
				OnSpawnerFinished(s);
			_activeSpawners.Remove(s);
		}

		public void AddEntity(Entities.Entity e) {
			entityList.Add(e);
			OnAddEntity(e);
		}
		public void RemoveEntity(Entities.Entity e) {
			if(e == null)
				return;
			if(!finishing)
				OnRemoveEntity(e);
			entityList.Remove(e);
		}

		public int companions {
			get {
				return Network.Controller.joinedPlayers.Count;
			}
		}
		
		private bool _launched;

		public virtual void OnLaunch() {
		}

		void Awake() {
			AwakeSingleton();

			// Overridable call
			OnAwake();
		}

		void Start() {
			PlacePlayer();

			score = Gadgets.Score.singleton;
		}

		/// <summary>
		/// Runs in the editor when the component is added or reset. It warns about other GameModes
		/// or objects already named GameDirector and renames this object to InGameName. It links
		/// the scene's Score, the last one found if there are several, and collects every object
		/// whose name starts with PlayerSpawnPoint.
		/// </summary>
		void Reset() {
			// Check for Single GameDirector instance in resources
			foreach(GameMode gm in FindObjectsOfType(typeof(GameMode)))
				if(gm != this)
					Debug.LogWarning("Other GameMode already present in the scene (" + gm.name + ").");

			// Check for GameDirector gameObject name
			foreach(GameObject go in FindObjectsOfType(typeof(GameObject)))
				if(go != this.gameObject)
					if(go.name == InGameName)
						Debug.LogWarning("Another GameObject has reserved name GameDirector");
			gameObject.name = InGameName;

			// Sync score:
			int nScore = 0;
			foreach(Gadgets.Score s in FindObjectsOfType(typeof(Gadgets.Score))) {
				nScore++;
				score = s;
			}
			if(nScore == 0)
				Debug.LogWarning("No score keeper found. Make sure there will be one during gameplay.");
			else if(nScore > 1)
				Debug.LogWarning("Multiple score keepers found in single scene.");

			// Sync spawnpoints
			foreach(GameObject go in FindObjectsOfType(typeof(GameObject))) {
				if(go.name.StartsWith("PlayerSpawnPoint"))
					spawnPoints.Add(go);
			}
			if(spawnPoints.Count == 0)
				Debug.LogWarning("No spawnpoints found for GameMode, scenes zero coordinates shall be used.");

		}

		/// <summary>
		/// This function shall be unused externally, use Awake() instead.
		/// </summary>
		public virtual void OnAwake() {
		}
		
		private bool finishing = false;
		void OnDestroy() {
			// Set first so the calls below, and any ReleaseSpawner or RemoveEntity reached through
			// them, skip the subclass hooks, and so UnPause leaves audio paused.
			finishing = true;

			// Unpausing restores timeScale to 1 before the mode goes away.
			if(_paused) {
				UnPause();
			}

			// Iterates a copy so the set may change while spawners are destroyed.
			foreach(Spawner s in _activeSpawners.ToArray())
				GameObject.Destroy(s);

			// Handlers are only added in Launch, so they are removed only if it ran.
			if(_launched && score != null)
				score.onScoreChangedEvent -= OnScoreUpdate;
			if(_launched && Network.Controller.singleton != null) {
				Network.Controller.singleton.onControllerAddedEvent -= PlayerConnected;
				Network.Controller.singleton.onControllerRemovedEvent -= PlayerDisconnected;
			}
			StopAllCoroutines();
			DestroySingleton();
		}

		private void PlayerConnected(Network.Controller con) {
			// The server sends the new controller the player's current position with zero
			// velocity, and tells it to pause if the game is paused.
			if(Game.Network.Manager.isServer) {
				if(Logic.Entities.Player.instance != null) {
					Rigidbody rb = Logic.Entities.Player.instance.GetComponent<Rigidbody>();
					Network.Controller.moveUpdate.Send(con.index, new Network.MovementUpdate(rb.position, Vector3.zero, Vector2.zero));
				}
			}
			
			if(_paused && Network.Manager.isServer) {
				Game.Network.Controller.gameInterrupt.Send(con.index, Game.Network.GameInterrupt.Pause);
			}

			OnPlayerConnected();
		}
		private void PlayerDisconnected(Network.Controller con) {
			entityList.DestroyPerPlayer(con.index);
			OnPlayerDisconnected();
		}

		/// <summary>
		/// Server-side handler for a request from one player. Pause is broadcast only when
		/// _pauseAllowed; otherwise the requester gets UnableToSet. Unpause is always broadcast, a
		/// death goes to OnServerDied, and unknown values are logged and refused. A player index
		/// missing from joinedPlayers leaves controller null, so no reply is sent.
		/// </summary>
		public void Interrupt(int player, Network.GameInterrupt interrupt) {
			Network.Controller controller;
			if(!Network.Controller.joinedPlayers.TryGetValue(player, out controller))
				controller = null;

			switch(interrupt) {
			case Network.GameInterrupt.Pause:
				if(_pauseAllowed)
					Network.Controller.ServerBroadcastInterrupt(Network.GameInterrupt.Pause);
				else if(controller != null)
					Network.Controller.gameInterrupt.Send(controller.index, Network.GameInterrupt.UnableToSet);
				break;
			case Network.GameInterrupt.UnPause:
				Network.Controller.ServerBroadcastInterrupt(Network.GameInterrupt.UnPause);
				if(_paused && controller != null)
					Network.Controller.gameInterrupt.Send(controller.index, Network.GameInterrupt.UnableToSet);
				break;
			case Network.GameInterrupt.Died:
				OnServerDied(player);
				break;
			default:
				Debug.LogError("Unknown interrupt option \"" + interrupt + "\" received.");
				if(controller != null)
					Network.Controller.gameInterrupt.Send(controller.index, Network.GameInterrupt.UnableToSet);
				break;
			}
		}

		protected virtual void OnServerDied(int player) {
			Debug.Log("Player " + player + " has died, quiting the game.");
			Network.Controller.ServerBroadcastInterrupt(Network.GameInterrupt.Died);
		}

		/// <summary>
		/// Applies an interrupt received from the server locally; other values are ignored.
		/// </summary>
		public void Interrupt(Network.GameInterrupt interrupt) {
			switch(interrupt) {
			case Network.GameInterrupt.Pause:
				Pause();
				break;
			case Network.GameInterrupt.UnPause:
				UnPause();
				break;
			case Network.GameInterrupt.Died:
				Died();
				break;
			}
		}

		public bool launched {
			get {
				return _launched;
			}
		}
		public void Launch() {
			// Repeat calls do nothing, so the event handlers are added only once.
			if(_launched)
				return;
			_launched = true;
			Network.Controller.singleton.onControllerAddedEvent += PlayerConnected;
			Network.Controller.singleton.onControllerRemovedEvent += PlayerDisconnected;
			score.onScoreChangedEvent += OnScoreUpdate;
			Utils.GameInput.singleton.onExit += Exit;

			// Seeds Unity's random generator from the clock, so each launch gets a different
			// random sequence.
			UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
			OnLaunch();
			// UnPause acts only if the mode is already paused.
			UnPause();
		}

		[SerializeField]
		protected bool _pauseAllowed = true;
		private bool _paused;
		public bool paused {
			get {
				return _paused;
			}
		}
		/// <summary>
		/// Does nothing when already paused. Otherwise it stops scaled time and pauses spawners,
		/// entities, the player, input and audio.
		/// </summary>
		protected void Pause() {
			if(_paused)
				return;
			
			Time.timeScale = 0;

			if(_pausedSpawners == null)
				_pausedSpawners = new HashSet<Spawner>();
			// Spawners that were already paused are left out of _pausedSpawners, so UnPause
			// relaunches only the ones this call paused.
			foreach(Spawner s in _activeSpawners) {
				if(s.paused)
					continue;
				s.Pause();
				_pausedSpawners.Add(s);
			}
			
			entityList.Pause();
			
			// Pause the player, as he is not an entity, but an actual player.
			Logic.Entities.Player.singleton.paused = true;

			if(GameInput.singleton != null)
				GameInput.singleton.paused = true;
			if(AudioController.singleton != null)
				AudioController.singleton.paused = true;

			_paused = true;
		}
		private HashSet<Spawner> _pausedSpawners;
		protected void UnPause() {
			if(!_paused)
				return;
			
			// Audio stays paused while the mode is being destroyed.
			if(AudioController.singleton != null && !finishing)
				AudioController.singleton.paused = false;
			if(GameInput.singleton != null)
				GameInput.singleton.paused = false;
			
			entityList.UnPause();

			foreach(Spawner s in _pausedSpawners)
				s.Launch();
			_pausedSpawners = null;

			Time.timeScale = 1;
			_paused = false;
		}
		
		/// <summary>
		/// Pauses everything, logs the score if a Score is linked, then kills the player.
		/// </summary>
		protected virtual void Died() {
			Pause();
			if(score != null) {
				uint val = score.Get();
				Debug.Log("You died, achieving " + val + " points.");
			}

			Logic.Entities.Player.singleton.Kill();
		}
		
		protected virtual void Exit() {
			Pause();
			Network.Manager.singleton.MenuQuitGame();
		}


		/// <summary>
		/// Called when a spawner has finished its spawning process.
		/// </summary>
		/// <param name="s">S.</param>
		protected virtual void OnSpawnerFinished(Spawner s) { }

		/// <summary>
		/// Called when a spawner has spawned it's first entity.
		/// </summary>
		/// <param name="s">S.</param>
		protected virtual void OnSpawnerCreated(Spawner s) { }

		/// <summary>
		/// Raises the entity death event.
		/// </summary>
		protected virtual void OnRemoveEntity(Entities.Entity s) { }

		/// <summary>
		/// Raises the entity spawn event.
		/// </summary>
		protected virtual void OnAddEntity(Entities.Entity s) { }

		protected virtual void OnScoreUpdate(uint newscore) { }
		
		protected virtual void OnPlayerConnected() { }
		protected virtual void OnPlayerDisconnected() { }
		
		protected void PlacePlayer() {
			// Wraps the index back to the start, e.g. with two spawn points an index of 2 goes
			// back to 0. With no spawn points or a null entry, the player is placed at the origin.
			if(nextSpawnPointIndex >= spawnPoints.Count)
				nextSpawnPointIndex = 0;

			Vector3 spawnPoint = Vector3.zero;
			if(spawnPoints.Count == 0 || spawnPoints[nextSpawnPointIndex] == null)
				Debug.LogWarning("SpawnPoints List<> not set for a GameMode.");
			else {
				spawnPoint = spawnPoints[nextSpawnPointIndex].transform.position;
			}
			
			if(Entities.Player.instance == null)
				Debug.LogError("Player instance not found in current scene, can't continue without it.");
			else
				Entities.Player.instance.transform.position = spawnPoint;
			// Advanced even after falling back to the origin.
			nextSpawnPointIndex++;
		}

	}
}
