/*
 * LAN game discovery over UDP broadcast. RunningGame is the payload: a server builds it from the
 * current Manager state and writes it as six newline-separated fields (ip, port, scene, players,
 * max players, message), and a client parses the same format back. Discovery wraps
 * NetworkDiscovery with its own singleton and switches sending and listening from menu toggles. It
 * keeps received games keyed by sender address and prunes stale ones. Restart re-announces after
 * changes, as Manager does when players join or disconnect.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using Game.Utils;
using Game.Logic;

namespace Game.Network {
	public class RunningGame {
		/// <summary>Constructs a running game description from the current server state.</summary>
		public RunningGame() {
			// On a server Validate fills every field from Manager; elsewhere the fields stay
			// default and ToString returns null.
			Validate();
		}

		/// <summary>Constructs description of the game from a broadcast message.</summary>
		/// <param name="broadcastmsg">UDP broadcast message</param>
		public RunningGame(string broadcastmsg) {
			// Limiting the split to 6 parts lets the message field contain newlines. Fewer parts
			// throws, and int.Parse throws on bad numbers; OnReceivedBroadcast catches both.
			string[] lines = broadcastmsg.Split(new char[] { '\n' }, 6);
			if (lines.Length < 6)
				throw new System.Exception("RunningGame: can't parse message " + broadcastmsg);

			_ip = lines[0];
			_port = int.Parse(lines[1]);
			_scene = lines[2];
			_players = int.Parse(lines[3]);
			_maxPlayers = int.Parse(lines[4]);
			_message = lines[5];

			_lastMSG = null;
			// Arrival time, which ClearBroadcasts compares against its period.
			_ts = Time.time;
			_changed = true;
		}
		public string ip { get { return _ip; } }
		public int port { get { return _port; } }
		public string scene { get { return _scene; } }
		public int players { get { return _players; } }
		public int maxPlayers { get { return _maxPlayers; } }
		public float ts { get { return _ts; } }

		public string message {
			get {
				return _message;
			}
			set {
				// Marks the payload for rebuild on the next ToString.
				_changed = true;
				_message = value;
			}
		}

		private string _ip, _scene, _message;
		private int _port, _players, _maxPlayers;

		#region server~client communication
		private float _ts;
		private bool _changed;
		private string _lastMSG;

		/// <summary>
		/// Returns true only when the stored player count and scene still match Manager; otherwise
		/// it refreshes every field, flags a change and returns false.
		/// </summary>
		private bool Validate() {
			if (!Manager.isServer)
				return false;

			if (_players == Manager.singleton.numPlayers && _scene == Manager.singleton.onlineScene)
				return true;

			_changed = true;
			_ip = UnityEngine.Network.player.ipAddress;
			_port = Manager.singleton.networkPort;
			_scene = Manager.singleton.onlineScene;
			_players = Manager.singleton.numPlayers;
			_maxPlayers = Manager.singleton.serverMaxPlayers;
			return false;
		}

		/// <summary>
		/// After the constructor's refresh the state matches, so this Validate call passes; the
		/// text is rebuilt only when flagged and is otherwise reused from the cache.
		/// </summary>
		public override string ToString() {
			if (!Validate())
				return null;
			if (!_changed)
				return _lastMSG;

			// Field order must match the parsing constructor, e.g. port 7777, scene Arena, 2 of 5
			// players, each on its own line after the ip.
			string ret = _ip + '\n'
				+ _port + '\n'
				+ _scene + '\n';
			ret = ret + _players + '\n'
				+ _maxPlayers + '\n';
			ret += _message;
			_lastMSG = ret;
			return ret;
		}
		#endregion
	}


	/// <summary>
	/// Game discovery mechanism: UDP broadcast messages, requires NetworkManager presence
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Persistent))]
	public class Discovery : NetworkDiscovery {
		#region Singleton mechanism
		/// <summary>Singleton instance, available case of running from main menu.</summary>
		private static Discovery _singleton = null;
		public static Discovery singleton { get { return _singleton; } }
		private void DestroySingleton() {
			if (_singleton != this)
				return;
			_singleton = null;
		}
		private void AwakeSingleton() {
			if (_singleton != null && _singleton != this) {
				GameObject.Destroy(gameObject);
				Debug.LogWarning("Beware, attempted to create second instance of singleton class");
			} else
				_singleton = this;
		}
		#endregion


		#region received broadcast processing
		/// <summary>
		/// Listening flag, games received keyed by sender address, and the sending flag, which
		/// starts enabled.
		/// </summary>
		private bool _receiveBroadcasts = false;
		private Dictionary<string, RunningGame> _receivedBroadcasts = new Dictionary<string, RunningGame>();
		private bool _broadcastGame = true;

		private float _clearPeriod = 10.0f;
		/// <summary>
		/// Every 10 s it drops entries older than 10 s. Keys are collected first because removing
		/// during enumeration throws. Once no longer a client, it exits and clears everything.
		/// </summary>
		private IEnumerator ClearBroadcasts() {
			while (true) {
				yield return new WaitForSeconds(_clearPeriod);

				if (isClient) {
					List<string> keysToRemove = new List<string>();
					foreach (var key in _receivedBroadcasts.Keys)
						if (_receivedBroadcasts[key].ts + _clearPeriod < Time.time)
							keysToRemove.Add(key);
					foreach (var rmKey in keysToRemove)
						_receivedBroadcasts.Remove(rmKey);
				} else break;
			}
			_receivedBroadcasts.Clear();
		}

		/// <summary>Method called by an instance of inherited class</summary>
		/// <param name="fromAddress">Sender address</param>
		/// <param name="data">Broadcast message</param>
		public override void OnReceivedBroadcast(string fromAddress, string data) {
			// A valid payload replaces any earlier one from the same address.
			try {
				RunningGame desc = new RunningGame(data);
				_receivedBroadcasts[fromAddress] = desc;
			} catch (System.Exception) {
				Debug.LogError("Received invalid broadcast.");
			}
		}
		#endregion


		#region functionality wrappers for NetworkManager
		/// <summary>
		/// The base stop runs only when something is active; Initialize prepares the component for
		/// the next start.
		/// </summary>
		private void StopBroadcast() {
			if (running || isClient || isServer)
				base.StopBroadcast();
			Initialize();
		}

		private bool StartAsServer() {
			return StartAsServer(string.Empty);
		}

		/// <summary>
		/// The payload is set before starting, so the broadcast carries the current state.
		/// </summary>
		private bool StartAsServer(string message) {
			StopBroadcast();

			RunningGame desc = new RunningGame();
			desc.message = message;

			broadcastData = desc.ToString();
			return base.StartAsServer();
		}

		/// <summary>
		/// Stopping all coroutines first keeps only one pruning loop running.
		/// </summary>
		private bool StartAsClient() {
			StopBroadcast();
			if (!base.StartAsClient())
				return false;

			StopAllCoroutines();
			StartCoroutine(ClearBroadcasts());
			return true;
		}
		#endregion

		#region Callbacks for the menu
		/// <summary>
		/// Returns the live dictionary, which ClearBroadcasts keeps changing.
		/// </summary>
		public Dictionary<string, RunningGame> MenuGetReceivedBroadcasts() {
			return _receivedBroadcasts;
		}

		/// <summary>Joins one of the games found by pressing a button in the menu</summary>
		public bool MenuConnectToGame(string addr) {
			// The entry is removed before connecting, so it reappears only with a fresh broadcast.
			RunningGame rg;
			if (!_receivedBroadcasts.TryGetValue(addr, out rg))
				return false;

			_receivedBroadcasts.Remove(addr);
			return Manager.singleton.MenuConnectToGame(rg.ip, rg.port);
		}

		/// <summary>
		/// Enabling on a non-server only stores true without starting; on a server the start result
		/// is stored. Disabling always stores false.
		/// </summary>
		public bool MenuSetSend(bool broadcast) {
			if (_broadcastGame != broadcast)
				StopBroadcast();
			return _broadcastGame = broadcast ? (!Manager.isServer || StartAsServer()) : false;
		}

		/// <summary>
		/// Enabling starts listening only when the network manager is inactive; otherwise the flag
		/// is stored as true without listening.
		/// </summary>
		public bool MenuSetReceive(bool broadcast) {
			if (_receiveBroadcasts != broadcast)
				StopBroadcast();
			return _receiveBroadcasts = broadcast ? (Manager.singleton.isNetworkActive || StartAsClient()) : false;
		}

		public bool broadcast { get { return _broadcastGame; } }
		public bool receive { get { return _receiveBroadcasts; } }
		#endregion

		private void Awake() {
			AwakeSingleton();
		}

		/// <summary>
		/// Turns off NetworkManager integration and the built-in GUI, then listens if receiving is
		/// enabled.
		/// </summary>
		private void Start() {
			useNetworkManager = false;
			showGUI = false;

			Initialize();
			OnMenuLoaded();
		}

		private void OnMenuLoaded() {
			if (running)
				StopBroadcast();
			if (!_receiveBroadcasts)
				return;
			StartAsClient();
		}

		private void OnSceneLoaded() {
			if (running)
				StopBroadcast();
			// The host announces with the current level description as the message.
			if (_broadcastGame && Manager.isServer)
				StartAsServer(GameMode.singleton.levelDescription);
		}

		private void OnDestroy() {
			DestroySingleton();
			StopAllCoroutines();
			_receivedBroadcasts.Clear();
		}

		/// <summary>Call after each change when the broadcast should be running, otherwise unnecessary</summary>
		public void Restart() {
			// The server and client branches are independent checks, and each restarts its own
			// mode with a freshly built state.
			if (!running)
				return;
			if (isServer) {
				StopBroadcast();
				StartAsServer(GameMode.singleton != null ? GameMode.singleton.levelDescription : string.Empty);
			} if (isClient) {
				StopBroadcast();
				StartAsClient();
			}
		}
	}
}
