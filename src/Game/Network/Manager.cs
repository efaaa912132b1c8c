using UnityEngine;
using UnityEngine.Networking;
using Game.Utils;

namespace Game.Network {
	/// <summary>
	/// Game network manager with single host, multiple clients.
	/// Requires the NetworkManagerHUD in the scene.
	/// </summary>
	public class Manager : NetworkManager {
		#region Public fields and properties
		/// <summary>Instance of this component and the connection manager, can be active before menu has been loaded (for spectator mode).</summary>
		public static new Manager singleton { get { return (Manager)NetworkManager.singleton; } }
		/// <summary>Maximum number of players, based on the number of prefab colors.</summary>
		public static int maxPlayers { get { return Controller.maxPlayers; } }
		/// <summary>Indicates host status: cannot use NetworkManager implementation because client can be changed to server</summary>
		public static bool isServer { get { return _isServer; } }

		/// <summary>Maximum number of players for the server</summary>
		public int serverMaxPlayers = maxPlayers;
		#endregion

		#region Game Director Interface
		/// <summary>Changes game scene to the new scene.</summary>
		/// <param name="newscenename">new scene</param>
		public bool GMChangeScene(string newscenename) {
			if (!isServer)
				return false;

			ServerChangeScene(newscenename);
			return true;
		}
		#endregion

		#region Menu Input
		public bool MenuStartHost(string scene, int port) {
			if (string.IsNullOrEmpty(scene))
				return false;

			onlineScene = scene;
			serverBindToIP = false;
			networkPort = port;
			return StartHost(null, serverMaxPlayers).isConnected;
		}

		public bool MenuStartHost(string scene) {
			return MenuStartHost(scene, networkPort);
		}

		public bool MenuConnectToGame(string address, int port) {
			if (string.IsNullOrEmpty(address))
				return false;
			networkAddress = address;
			networkPort = port;
			return StartClient().isConnected;
		}

		public void MenuQuitGame() {
			_isServer = false;
			StopAllCoroutines();
			StopHost();
			StopClient();
		}

		public void MenuSetMaxPlayers(int mp) {
			if (!isNetworkActive)
				serverMaxPlayers = mp;
		}

		public void MenuSetPort(int port) {
			networkPort = port;
		}
		#endregion

		#region Server methods
		public override void OnStartServer() {
			_isServer = true;
		}

		public override void OnStopServer() {
			_isServer = false;
		}

		public override void OnServerDisconnect(NetworkConnection conn) {
			foreach (var pc in conn.playerControllers)
				if (pc.IsValid) {
					Controller c = pc.gameObject.GetComponent<Controller>();
					if (c != null)
						c.SetMoveVector(c.index);
				}
			NetworkServer.DestroyPlayersForConnection(conn);

			if (Discovery.singleton != null)
				Discovery.singleton.Restart();
		}

		public override void OnServerReady(NetworkConnection conn) {
			NetworkServer.SetClientReady(conn);
		}

		public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader) {
			AddPlayer(conn, playerControllerId);
		}

		public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) {
			AddPlayer(conn, playerControllerId);
		}

		/// <summary>Since clients or the server may change during running game, test capacity constraint</summary>
		/// <param name="conn">Client connection</param>
		/// <param name="playerControllerId">Given player id</param>
		private void AddPlayer(NetworkConnection conn, short playerControllerId) {
			int newIndex = conn.connectionId + 1;
			if (serverMaxPlayers < newIndex) {
				Debug.LogWarning("Kick player " + newIndex + " due to capacity.");
				conn.Dispose();
				conn.Disconnect();
				return;
			}

			GameObject player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);

			Controller controller = player.GetComponent<Controller>();
			controller.index = newIndex;
			NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);

			if (Discovery.singleton != null)
				Discovery.singleton.Restart();
		}
		#endregion

		#region Client methods
		public override void OnClientConnect(NetworkConnection conn) {
			P2PMessageCommon.ResetAll();
		}

		public override void OnClientDisconnect(NetworkConnection conn) {
			Debug.LogWarning("Disconnected");
			base.StopClient();
		}

		public override void OnClientError(NetworkConnection conn, int errorCode) {
			Debug.LogError("OnClientError " + errorCode);
		}

		public override void OnClientSceneChanged(NetworkConnection conn) {
			ClientScene.Ready(conn);

			bool addPlayer = ClientScene.localPlayers.Count == 0;
			bool foundPlayer = false;
			foreach (var pc in ClientScene.localPlayers) {
				if (pc.gameObject != null) {
					foundPlayer = true;
					break;
				}
			}
			if (!foundPlayer)
				addPlayer = true;
			if (addPlayer)
				ClientScene.AddPlayer(0);
		}
		#endregion

		private static bool _isServer = false;
	}
}
