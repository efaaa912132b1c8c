/*
 * On Awake, adds a PCGameInput to the same GameObject, logs an error if that fails, then removes
 * only this component.
 */
using UnityEngine;
using Game.Utils;

namespace Game.Platform {
	public class InputBootstrapper : MonoBehaviour {
        
		private void Awake() {
            if(gameObject.AddComponent<PCGameInput>() == null)
                Debug.LogError("InputBootstrapper: Unable to attach PC input.");
            Destroy(this);
		}

	}
}
