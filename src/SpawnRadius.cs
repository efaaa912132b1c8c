/*
 * Component with empty Start and Update, so it does nothing at runtime.
 */
using UnityEngine;

public class SpawnRadius : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
