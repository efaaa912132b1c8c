/*
 * Swaps between two menu objects: toMP hides the main menu and shows the multiplayer one, fromMP
 * does the reverse, so after either call exactly one of them is active.
 */
using UnityEngine;

public class FromToMP : MonoBehaviour {
	
	public GameObject menuMain;
	public GameObject menuMultiplayer;
	
    public void toMP() {
        menuMain.SetActive(false);
        menuMultiplayer.SetActive(true);
	}

    public void fromMP() {
        menuMain.SetActive(true);
        menuMultiplayer.SetActive(false);
    }
}
