/*
 * Draws an immediate-mode menu, redrawn on every OnGUI call, for hosting or joining LAN games
 * through Manager and Discovery. While no client is connected, it offers a host button per game
 * mode, fields for port, broadcast, listening and max players, a direct connect box and the list
 * of discovered games. Once connected, it shows quit and, on the server, scene cycling. Start
 * copies Manager's current settings into the fields.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Network;

namespace Game.Platform {
    public class MenuVisualizer : MonoBehaviour {

		/*
		**		OnGUI Menu for testing purposes
		*/

		private string		_ip = "localhost" ; // ip to connect to
		private string		_port = "7777" ;	// port to connect to
		/// <summary>
		/// _port holds the typed text, while _iport keeps the last value that parsed and is the one
		/// used for hosting and connecting.
		/// </summary>
		private int			_iport;				// numeric value of port
		private bool		_invalidPort;		// boolean to check if port is valid for client and server

		/// <summary>
		/// Serves as the loop index over game modes offline and as the current mode index for scene
		/// cycling online.
		/// </summary>
		private int			_currscene ;
		private bool		_broadcast;
		private bool		_receive;
		private string		_maxPlayers;

		// List of all game modes to be determined by user
		public List <string>	gameModes = new List<string> ();

		/// <summary>
		/// Initializes the modes.
		/// </summary>
		void Start() {
            // Without Manager the fields keep their defaults; without Discovery both LAN toggles
            // start off.
            if (Manager.singleton == null)
                return;

			_ip = Manager.singleton.networkAddress;
			_port = Manager.singleton.networkPort.ToString();
			_iport = Manager.singleton.networkPort;

			_maxPlayers = Manager.singleton.serverMaxPlayers.ToString();

			if (Discovery.singleton == null)
				return;

            _broadcast = Discovery.singleton.broadcast;
			_receive = Discovery.singleton.receive;
		}

		void offlineMenu() {

			// Highlight border for denial of port
			if (_invalidPort) {
				GUI.backgroundColor = Color.red;
				GUI.color = Color.red;
				GUI.contentColor = Color.red;
			}

			// vertical and horizontal variables
			float vert = 40;
			float hor = 50;
			float offset = 20;

			// Display all starting game modes

			_currscene = 0;
			// One button per mode, each 20 high and 24 apart. Clicking hosts that mode on the last
			// valid port and leaves _currscene at its index, and the return skips the rest of this
			// frame's menu.
			while (_currscene < gameModes.Count) {
				string gm = gameModes [_currscene];

				if (GUI.Button (new Rect (hor, vert, Screen.width - hor * 2, offset), gm)) {
					Manager.singleton.MenuStartHost (gm, _iport);
					return;
				}
			
				vert += offset * 1.2f;
				_currscene++;
			}

			vert += offset;
			hor = 50;

			// Changing and setting port
			string sport = GUI.TextField( new Rect(hor, vert, 60, offset) , _port , 6 );
            // A failed parse marks the port invalid, which tints the GUI red, but keeps _iport at
            // its last good value; typing "77a7" leaves 7777.
            if( sport != _port)
            {
                int port = 0;
                if (!( _invalidPort = !int.TryParse(sport, out port)))
					_iport = port;
                _port = sport;
            }
            
			hor += 80;

			// Broadcast to a given port (LAN)
            bool newBroadcast = GUI.Toggle (new Rect (hor, vert, 70, offset), _broadcast, "Broadcast");
            // Stores what Discovery reports back, not simply the clicked value.
            if (_broadcast != newBroadcast)
                _broadcast = Discovery.singleton != null && Discovery.singleton.MenuSetSend(newBroadcast);
            
            hor += 80;

			// Receive from user defined port (LAN)
            bool newReceive = GUI.Toggle (new Rect (hor, vert, 140, offset), _receive, "Listen for broadcast");
            if (_receive != newReceive)
                _receive = Discovery.singleton != null && Discovery.singleton.MenuSetReceive(newReceive);
            
            hor += 150;

			// Changing maximum number of players
			string maxPlayers = GUI.TextField (new Rect (hor, vert, 14, offset), _maxPlayers, 2);
			// The field allows two characters, so this keeps only the one just typed. With "4"
			// shown, typing 6 after it gives "46" and the first character is dropped; typing
			// before gives "64" and the second is dropped, so either way the text becomes "6". The
			// value is clamped to between 2 and Manager.maxPlayers, so "1" becomes "2", and the
			// stored value is sent to Manager even when the new text did not parse.
			if (maxPlayers != _maxPlayers) {
				if (maxPlayers.Length > 1) {
					if (maxPlayers.StartsWith (_maxPlayers))
						maxPlayers = maxPlayers.Remove (0, 1);
					else
						maxPlayers = maxPlayers.Remove (1, 1);
				}
				int val = 0;
				if (int.TryParse (maxPlayers, out val))
					_maxPlayers = Mathf.Clamp(val, 2, Manager.maxPlayers).ToString () ;
				if (int.TryParse (_maxPlayers, out val))
					Manager.singleton.MenuSetMaxPlayers (val);
			}

			vert += 2 * offset;
			hor = 50;

			// Connect to desired ip address
			_ip = GUI.TextField(new Rect(hor, vert, 100, offset), _ip);
            
			hor += 105;
			
			// Connect to given ip address and port
			if (GUI.Button(new Rect(hor, vert, 70, offset), "Connect")) {
                // An invalid port blocks connecting, but the click still ends this frame's
                // drawing.
                if (!_invalidPort)
                    Manager.singleton.MenuConnectToGame(_ip, _iport);
				return;
            }

			hor += 80;

			// If not receiving, stop the update list displayed in menu
			if (!_receive)
				return;

			vert += 1.2f * offset;
			hor = 50;
			
			// Display reveived games updated
			Rect pos = new Rect (hor, vert, 400, 2 * offset);
			vert += 2 * offset;
			
			Dictionary <string, RunningGame> games = Discovery.singleton.MenuGetReceivedBroadcasts ();
			foreach (KeyValuePair <string, RunningGame> running in games) {
				RunningGame rg = running.Value;
				string txt = rg.scene + " @ " + rg.ip + ":" + rg.port + "\t" ;
				txt += rg.players + " / " + rg.maxPlayers ;
				if (GUI.Button(new Rect(hor, vert, Screen.width - hor * 2, offset), new GUIContent(txt, rg.message))) {
                    // Joins by dictionary key, and the break stops drawing the list after the
                    // click.
                    Discovery.singleton.MenuConnectToGame(running.Key);
					break;
				}

				// Tool tip when pointing at running game
				GUI.Label (pos, GUI.tooltip);
				vert += offset * 1.2f;
			}
		}

		void onlineMenu() {
			// Insert menu for after being connected to a game
			// (such as an exit button)

			// Exit button
			if (GUI.Button (new Rect (20, 20, 32, 32), "[X]"))
				Manager.singleton.MenuQuitGame ();

            
			if (!Manager.isServer)
				return;

			// change scene if server
			if (GUI.Button (new Rect (20, 50, 32, 32), "[S]")) {
				// Advances to the next mode, wrapping from the last back to the first, before
				// asking Manager to change scene.
				if (++_currscene >= gameModes.Count)
					_currscene = 0;
				Manager.singleton.GMChangeScene (gameModes [_currscene]);
			}
		}

		void OnGUI(){
            
            if (Manager.singleton == null)
                return ;

			if (Manager.singleton.client == null || !Manager.singleton.client.isConnected)
				offlineMenu ();
			else
				onlineMenu ();
		}
    }
}
