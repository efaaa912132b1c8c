/*
 * Records one trigger pull: who fired, which weapon, the yaw it was fired at and a global sequence
 * number. These are packed into 32-bit ids. The top byte holds the player, the middle 16 bits hold
 * the fire count, and the low byte holds the projectile. The constructor takes the next value of a
 * static counter shared by every shot. The counter wraps from 65535 to 0, because ushort
 * arithmetic is unchecked here.
 */
using System;
using UnityEngine;

namespace Game.Weapons
{

	/// <summary>
	/// A fired shoot holds three things.
	/// 
	/// PlayerID: 00000000
	/// ShotID: 00000000
	/// BulletID: 00000000
	/// 
	/// We can use this to create a id for a bullet.
	/// </summary>
	[Serializable]
	public sealed class DistShot
	{

		/// <summary>
		/// sbyte is a signed byte, -128 to 127, holds the playerindex.
		/// </summary>
		private sbyte _playerIndex;

		/// <summary>
		/// ushort is an unsigned short, 0 to 65535, holds the fired index.
		/// </summary>
		private ushort _firedIndex;

		/// <summary>
		/// The type of the weapon fired
		/// </summary>
		private Weapon.Type _type = Weapon.Type.Pistol;

		/// <summary>
		/// The direction that the gun is fired in
		/// </summary>
		private float _direction;

		/// <summary>
		/// 255 projectilies per fired.
		/// </summary>
		[NonSerialized]
		private byte _projectileIndex;
		
		/// <summary>
		/// Creates a new instance of this.
		/// </summary>
		/// <param name="player"></param>
		public DistShot(int player, Weapon.Type type, Quaternion dir)
		{
			// Player index ID;
			this._playerIndex = (sbyte)player;
			// Type
			this._type = type;
			// Direction
			this._direction = dir.eulerAngles.y;
			// Index increases
			this._firedIndex = ++DistShot.firedIndex;
		}

		public Quaternion directionFired
		{
			get {
				// Only the stored yaw is rebuilt; pitch and roll at firing time are not kept.
				return new Quaternion { eulerAngles = new Vector3(0, _direction, 0) };
			}
		}

		public Weapon.Type weaponType
		{
			get
			{
				return this._type;
			}
		}

		/// <summary>
		/// Returns the shot ID for this fired shot.
		/// </summary>
		/// <returns></returns>
		public uint GetShotID()
		{
			// Create new id
			uint predictedID = (uint)(_playerIndex << (3 * 8));
			// Player 2 with fired index 5 gives 0x02000000 | 0x00000500 = 0x02000500, leaving the
			// low byte free.
			predictedID |= ((uint)_firedIndex << (1 * 8));

			// Return
			return predictedID;
		}

		/// <summary>
		/// Returns the next projectile id for this fired shot.
		/// </summary>
		/// <returns></returns>
		public uint GetNextProjectileID()
		{
			// Pre-increment makes the first projectile 1, so the shot above yields 0x02000501. The
			// byte wraps to 0 after 255, and since it is NonSerialized a deserialized copy starts
			// counting again from 0.
			return GetShotID() | (++this._projectileIndex);
		}

		// Static variables
		private static ushort firedIndex = 0;

	}

}
