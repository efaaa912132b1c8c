/*
 * Serializable snapshot of a player's position, velocity and 2D movement direction, which
 * ServerRoutine sends to each client. Each vector is stored as plain float fields and rebuilt as a
 * new vector on every get.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Game.Network {
	/// <summary>
	/// Auxiliary serializable class used inside a message passing
	/// </summary>
	[System.Serializable]
	public sealed class MovementUpdate {
		public MovementUpdate(Vector3 pos, Vector3 vel, Vector2 dir) {
			position = pos;
			velocity = vel;
			tilt = dir;
		}

		public Vector3 position {
			get { return new Vector3(px, py, pz); }
			set {
				px = value.x;
				py = value.y;
				pz = value.z;
			}
		}
		public Vector3 velocity {
			get { return new Vector3(vx, vy, vz); }
			set {
				vx = value.x;
				vy = value.y;
				vz = value.z;
			}
		}
		public Vector2 tilt {
			get { return new Vector2(tx, ty); }
			set {
				tx = value.x;
				ty = value.y;
			}
		}

		/// <summary>
		/// The accessors above are the only way these floats are read or written.
		/// </summary>
		private float px, py, pz;
		private float vx, vy, vz;
		private float tx, ty;
	}
}
