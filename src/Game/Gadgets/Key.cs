/*
 * Pickup that, when touched by the Player-tagged object, records its key type in KeyTray and
 * removes itself.
 */
using UnityEngine;

namespace Game.Gadgets {
	public class Key : MonoBehaviour {

		[SerializeField]
		KeyType keyType;

		void OnTriggerEnter(Collider other) {
			if(other.gameObject.tag == "Player") {
				KeyTray.singleton.AddNewKey(keyType);
				Destroy(gameObject);
			}
		}
	}
}
