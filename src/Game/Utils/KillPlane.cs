/*
 * Kills the player when a collider named Player.InGameName enters, only once until Reset re-arms
 * it, and waits first until Controller.singleton exists.
 */
namespace Game.Utils
{
	using UnityEngine;
	using System.Collections;
	using Game.Logic.Entities;
	using Game.Network;

	[RequireComponent(typeof(Collider))]
	public class KillPlane: MonoBehaviour
	{
		bool _triggered;

		void OnTriggerEnter( Collider coll )
		{
			if( coll.name != Player.InGameName || _triggered )
				return;

			_triggered = true;
			StartCoroutine( DelayedKill() );
		}

		public void Reset()
		{
			_triggered = false;
		}

		void OnDestroy()
		{
			StopAllCoroutines();
		}

		IEnumerator DelayedKill()
		{
			yield return new WaitWhile( ()=>Controller.singleton == null );
			
			Player.singleton.Kill();
		}
	}
}
