using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Gadgets {
	public class KeyTray : MonoBehaviour {
		static KeyTray _singleton = null;
		public static KeyTray singleton {
			get {
				return _singleton;
			}
		}
		
		private List<KeyType> collectedKeys = new List<KeyType>();

		/// <summary>
		/// When the singleton gets destroyed, clear it.
		/// </summary>
		protected void DestroySingleton() {
			if(_singleton == this)
				_singleton = null;
		}

		/// <summary>
		/// If the singleton is not set, set it. Destroy self otherwise.
		/// </summary>
		protected void AwakeSingleton() {
			if(_singleton != null && _singleton != this) {
				GameObject.Destroy(gameObject);
				Debug.LogWarning("Beware, attempted to create second instance of singleton class");
			} else
				_singleton = this;
		}

		void Awake() {
			AwakeSingleton();
		}

		void OnDestroy() {
			DestroySingleton();
		}

		public void AddNewKey(KeyType keyType) {
			if(!collectedKeys.Contains(keyType))
				collectedKeys.Add(keyType);
		}
		
		public bool HasKey(KeyType keyType) {
			return collectedKeys.Contains(keyType);
		}
	}
}
