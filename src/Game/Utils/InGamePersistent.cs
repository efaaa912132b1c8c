/*
 * Keeps root GameObjects alive across scene loads, tracked in a static registry keyed by object
 * name. In Awake a newcomer either deletes itself (DestroyIfYounger, when its name is registered)
 * or deletes same-named registered objects whose mode is DestroyIfOlder; Start then registers it
 * and marks it DontDestroyOnLoad. On a scene load it deletes itself if the scene is the Manager's
 * offline scene, otherwise one frame later calls OnLevelLoaded, which broadcasts OnSceneLoaded
 * through its hierarchy.
 */
namespace Game.Utils
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using Game.Network;

	[DisallowMultipleComponent]
	public class InGamePersistent: MonoBehaviour
	{
		public enum PersistMode {
			DestroyIfYounger,
			DestroyIfOlder,
			AllowMultiple
		}

		public PersistMode persistMode;

		static Dictionary<string, HashSet<GameObject>> persistingGameObjects = new Dictionary<string, HashSet<GameObject>>();

		protected GameObject _root;
		protected string _name = string.Empty;
		bool _alive = true;

		protected void Delete()
		{
			// Destroy only completes at the end of the frame, so the object is deactivated at once
			// and _alive stops a pending OnLevelLoaded.
			_alive = false;
			gameObject.SetActive( false );
			Destroy( gameObject );
		}

		bool Init()
		{
			_name	= name;
			_root	= transform.root.gameObject;

			// DontDestroyOnLoad works on root objects only, so a non-root attachment removes
			// itself.
			if( _root != gameObject )
			{
				Debug.LogError( "Component of type " + typeof( InGamePersistent ).Name + " may only be attached to the root GameObject." );
				Destroy( this );
				return false;
			}

			return true;
		}
		

		void Reset()
		{
			Init();
		}

		void Awake()
		{
			if( !Init() )
				return;

			// DestroyIfYounger yields to any registered object of the same name, whatever that
			// object's mode.
			if( persistMode == PersistMode.DestroyIfYounger && AnyRegistered() )
			{
				Delete();
				return;
			}

			ProcessRegistered();
		}

		void Start()
		{
			SceneManager.sceneLoaded += OnSceneLoad;
			// Registration waits until Start, so an object only sees same-named objects that have
			// already started.
			Register();
			DontDestroyOnLoad( _root );
		}

		void OnSceneLoad( Scene scene, LoadSceneMode mode )
		{
			if( scene.name == Manager.singleton.offlineScene )
				OnMenuEntered();
			else if( gameObject.activeSelf )
				StartCoroutine( DelayedOnSceneLoad() );
		}

		IEnumerator DelayedOnSceneLoad()
		{
			yield return null;

			if( _alive )
				OnLevelLoaded();
		}

		protected virtual void OnMenuEntered()
		{
			Delete();
		}

		protected virtual void OnLevelLoaded()
		{
			BroadcastMessage( "OnSceneLoaded", SendMessageOptions.DontRequireReceiver );
		}

		void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoad;
			Unregister();
		}

		void Register()
		{
			HashSet<GameObject> ls;

			if( !persistingGameObjects.TryGetValue( _name, out ls ) )
				ls = new HashSet<GameObject>();

			ls.Add( _root );
			persistingGameObjects[ _name ] = ls;
		}

		bool Unregister()
		{
			HashSet<GameObject> ls;

			if( !persistingGameObjects.TryGetValue( _name, out ls ) )
				return false;

			bool removed = ls.Remove( _root );

			if( ls.Count == 0 )
				persistingGameObjects.Remove( _name );

			return removed;
		}

		public static int Unregister( string name )
		{
			HashSet<GameObject> set;

			if( !persistingGameObjects.TryGetValue( name, out set ) )
				return 0;

			foreach( var o in set )
				o.GetComponent<InGamePersistent>().Delete();

			persistingGameObjects.Remove( name );
			return set.Count;
		}

		bool AnyRegistered()
		{
			return persistingGameObjects.ContainsKey( _name );
		}

		void ProcessRegistered()
		{
			HashSet<GameObject> ls;

			if( !persistingGameObjects.TryGetValue( _name, out ls ) ) return;
			if( ls == null || ls.Count == 0 ) return;

			// Delete defers destruction, so Unregister in OnDestroy runs later and does not change
			// this set during the loop.
			foreach( var root in ls ) {
				var ipers = root.GetComponent<InGamePersistent>();

				if( ipers.persistMode == PersistMode.DestroyIfOlder )
					ipers.Delete();
			}
		}
	}
}
