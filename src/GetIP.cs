/*
 * At start, writes this machine's IP address, with a label, into the Text of the scene object
 * named YourIP.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetIP : MonoBehaviour {

	// Use this for initialization
	void Start () {
		string ip = Network.player.ipAddress;
		
		GameObject ipfield = GameObject.Find("YourIP");
		ipfield.GetComponent<Text>().text = "Your IP: " + ip;
        
	}
}
