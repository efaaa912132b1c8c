/*
 * Spawner started when the collider named as the player enters its trigger. If pauseOnPlayerExit
 * is set, it is paused and rearmed when the player leaves.
 */
using Game.Logic.Entities;
using UnityEngine;

namespace Game.Logic {
	[RequireComponent(typeof(Collider))]
	public class ColliderSpawner : Spawner {
		
		[SerializeField]
		SphereCollider _spawnRadiusCollider;
		bool _triggered;
		public bool pauseOnPlayerExit = false;
		
		void Reset() {
		}

		protected override void OnAwake() {
		}
		
		void OnTriggerEnter(Collider thatcoll) {
			// _triggered blocks relaunching on repeated enters until an exit clears it.
			if(thatcoll.name != Player.InGameName || _triggered)
				return;
			
			_triggered = true;
			_state = State.Ready;
			Launch();
		}

		void OnTriggerExit(Collider thatcoll) {
			if(thatcoll.name != Player.InGameName || !pauseOnPlayerExit)
				return;
			
			_triggered = false;
			Pause();
		}

		protected override Vector3 GenerateSpawnPosition() {
			// The offset is at most the sphere's x extent away, e.g. up to 5 units for extent 5;
			// the height is then set to the player's.
			Vector3 offset = Random.insideUnitSphere * _spawnRadiusCollider.bounds.extents.x;
			Vector3 position = _spawnRadiusCollider.transform.position + offset;
			position.y = Player.singleton.transform.position.y;
			
			return position;
		}
	}
}
