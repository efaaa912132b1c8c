/*
 * Drives the start menu: UI callbacks store the typed port, address and player cap, then hand them
 * to Manager to host or join a game, while Update polls Discovery each frame and shows at most one
 * discovered game on the join button. Port and address are only stored as typed; nothing connects
 * until a start or connect button calls Manager, so the latest valid values are used at that
 * moment.
 */
using System.Collections.Generic;
using Game.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuActionHandler : MonoBehaviour
{


	[SerializeField]
	Button connectToExistGameButton;
	[SerializeField]
	Toggle broadcastToggle;
	[SerializeField]
	Toggle listenForBroadcastToggle;
	[SerializeField]
	InputField ipAddressInputField;
	[SerializeField]
	InputField portInputField;
	[SerializeField]
	InputField maxNumberOfPlayersInputField;

	private bool _invalidPort;
	private int maxPlayers = 2;
	private int _ipPort = 7777;
	private string _ipAddress = "localhost";

	/// <summary>
	/// The loop shows only the first received game and returns at once, so the code after it runs
	/// only when no broadcast has been received.
	/// </summary>
	void Update()
	{
		var receivedBroadcasts = Discovery.singleton.MenuGetReceivedBroadcasts();
		foreach (KeyValuePair<string, RunningGame> pair in receivedBroadcasts)
		{
			connectToExistGameButton.gameObject.SetActive(true);
			RunningGame game = pair.Value;
			string text = game.scene + " @ " + game.ip + ":" + game.port + "\t";
			text += game.players + " / " + game.maxPlayers;

			connectToExistGameButton.GetComponentInChildren<Text>().text = text;
			connectToExistGameButton.gameObject.SetActive(true);
			return;
		}
		
		if (receivedBroadcasts.Count == 0)
		{
			connectToExistGameButton.gameObject.SetActive(false);
		} else
		{
			connectToExistGameButton.gameObject.SetActive(true);
		}
	}

	
	/// <summary>
	/// Joins the first discovered game by its dictionary key; with no broadcasts it does nothing.
	/// </summary>
	public void connectToExistGame()
	{
		var receivedBroadcasts = Discovery.singleton.MenuGetReceivedBroadcasts();
		foreach (KeyValuePair<string, RunningGame> pair in receivedBroadcasts)
		{
			Discovery.singleton.MenuConnectToGame(pair.Key);
			return;
		}
	}

	public void startLevel1Singlplayer()
	{
		Manager.singleton.MenuSetMaxPlayers(1);
		Manager.singleton.MenuStartHost("Level1", _ipPort);
	}

	public void startLevel1Multiplayer()
	{
		Manager.singleton.MenuSetMaxPlayers(maxPlayers);
		Manager.singleton.MenuStartHost("Level1", _ipPort);
	}

	/// <summary>
	/// The assignment inside the condition records whether parsing failed; on failure the previous
	/// port is kept, so typing "abc" leaves 7777 in place.
	/// </summary>
	public void portChanged()
	{
		int newPort = 0;
		if (_invalidPort = !int.TryParse(portInputField.text, out newPort))
			return;
		_ipPort = newPort;
	}

	public void ipAddressChanged()
	{
		_ipAddress = ipAddressInputField.text;
	}

	public void maxPlayerNumberChanged()
	{
		int newMaxPlayers = 0;
		// Unparseable text is ignored and the earlier cap, 2 by default, stays.
		if (int.TryParse(maxNumberOfPlayersInputField.text, out newMaxPlayers))
		{
			maxPlayers = newMaxPlayers;
			Manager.singleton.MenuSetMaxPlayers(newMaxPlayers);
		}
	}

	public void broadcastToggleValueChanged()
	{
		if (Discovery.singleton != null)
			Discovery.singleton.MenuSetSend(broadcastToggle.isOn);
	}

	public void listenForBroadcastToggleValueChanged()
	{
		if (Discovery.singleton != null)
			Discovery.singleton.MenuSetReceive(listenForBroadcastToggle.isOn);
	}

	public void connectToGame()
	{
		Manager.singleton.MenuConnectToGame(_ipAddress, _ipPort);
	}
}
