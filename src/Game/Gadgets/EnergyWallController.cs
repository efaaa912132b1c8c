/*
 * Opens a barrier when the player touches it while holding the matching key in KeyTray. Open
 * records the current scale and start time, and Update then shrinks the x scale to zero over one
 * second.
 */
using Game.Gadgets;
using UnityEngine;

namespace Game.Gadgets {
	public class EnergyWallController : MonoBehaviour {
		
		[SerializeField]
		KeyType keyType;
		bool isOpen = false;
		float _timeStartedLerping;
		Vector3 closedScale;

		void Update() {
			if (isOpen) {
				float timeSinceStarted = Time.time - _timeStartedLerping;

				float percentageComplete = timeSinceStarted / 1.0f;

				Vector3 opened = new Vector3(0, closedScale.y, closedScale.z);
				// Lerp clamps its factor to 1, so after one second the wall stays at zero width.
				transform.localScale = Vector3.Lerp(closedScale, opened, percentageComplete);
			}
		}
		
		void OnTriggerEnter(Collider other) {
			if(other.gameObject.tag == "Player" && !isOpen && KeyTray.singleton.HasKey(keyType)) {
				Open();
			}
		}
		
		void Open () {
			isOpen = true;
			closedScale = transform.localScale;
			_timeStartedLerping = Time.time;
		}
	}
}
