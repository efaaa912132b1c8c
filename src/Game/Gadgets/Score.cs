/*
 * Keeps the unsigned game score and raises onScoreChangedEvent with the new value after every
 * Reset, Add and Sub.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Gadgets {
	public class Score : MonoBehaviour {
		public event ScoreChanged onScoreChangedEvent;

		static protected Score _singleton = null;
		public static Score singleton {
			get {
				// If the singleton is read before this object's Awake, the getter finds the
				// GameObject named InGameName and registers its Score. Any exception, such as no
				// such object or no Score on it, is swallowed and null is returned.
				if(_singleton != null)
					return _singleton;
				
				Score s = null;
				try {
					GameObject g = GameObject.Find(InGameName);
					s = g.GetComponent<Score>();
					s.AwakeSingleton();
				} catch { }
				return s;
			}
		}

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
			// A second instance destroys its own GameObject and keeps the first as the singleton.
			if(_singleton != null && _singleton != this) {
				GameObject.Destroy(gameObject);
				Debug.Log("Beware, attempted to create second instance of singleton class");
			} else
				_singleton = this;
		}

		void Awake() {
			AwakeSingleton();
		}

		void OnDestroy() {
			DestroySingleton();
		}

		public void Reset() {
			_score = 0;
			onScoreChangedEvent(0);
		}


		public const string InGameName = "ScoreKeeping";
		private uint _score = 0;
		public void Add(uint amount) {
			_score += amount;
			onScoreChangedEvent(_score);
		}
		public void Sub(uint amount) {
			_score -= amount;
			onScoreChangedEvent(_score);
		}
		public uint Get() {
			return _score;
		}
	}
}
