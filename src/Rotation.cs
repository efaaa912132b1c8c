/*
 * Spins an object about its vertical axis at speed degrees per second.
 */
using UnityEngine;

public class Rotation : MonoBehaviour {

	[SerializeField]
	private int speed;
	float y;
	// Update is called once per frame
	void Update ()
    {
        y += Time.deltaTime * speed;
        // The rotation is set outright from the accumulated angle, so any other yaw on this object
        // is overwritten each frame.
        transform.rotation = Quaternion.Euler(0, y, 0);
    }
}
