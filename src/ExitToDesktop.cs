/*
 * Quits the running application whenever ToDesktop is invoked.
 */
using UnityEngine;

public class ExitToDesktop : MonoBehaviour {

    public void ToDesktop() {
        Application.Quit();
    }
}
