/*
 * Plays the game's sound effects and music through one singleton instance that the static entry
 * points forward to. Start attaches a local AudioSource to the player, a high-pass filter and
 * looping music source to the camera object, and a pause source from the Manager; the paused
 * setter switches playback between them. Shots are only counted, and a coroutine turns each batch
 * into a burst of multi-shot and single-shot clips. Clip lists are shuffled with four copies of
 * each clip in Awake and then played in turn by index.
 */
namespace Game.Utils
{
	using Vector3 = UnityEngine.Vector3;
	using AudioListener = UnityEngine.AudioListener;
	using AudioClip = UnityEngine.AudioClip;
	using AudioSource = UnityEngine.AudioSource;
	using AudioHighPassFilter = UnityEngine.AudioHighPassFilter;
	using GameObject = UnityEngine.GameObject;
	using Transform = UnityEngine.Transform;
	using Mathf = UnityEngine.Mathf;
	using Random = UnityEngine.Random;
	using MonoBehaviour = UnityEngine.MonoBehaviour;
	using SerializeField = UnityEngine.SerializeField;
	using WaitForSeconds = UnityEngine.WaitForSeconds;
	using System.Collections.Generic;
	using System.Collections;
	using Game.Logic.Entities;
	using Network;

	public class AudioController: MonoBehaviour
	{
		[SerializeField] AudioClip _click;
		[SerializeField] AudioClip _gainHealth;
		[SerializeField] List<AudioClip> _looseHealth;
		[SerializeField] AudioClip _startShield;
		[SerializeField] AudioClip _stopShield;
		[SerializeField] List<AudioClip> _explode;
		[SerializeField] List<AudioClip> _blast;
		[SerializeField] List<AudioClip> _singleShot;
		[SerializeField] List<AudioClip> _multiShot;
		[SerializeField] AudioClip _inGameMusic;
		
		static AudioController _singleton = null;
		AudioSource _localSrc;
		AudioSource _musicSrc;
		AudioSource _pauseSrc;
		AudioHighPassFilter _shieldFilter;

		float _volume = 0.5f;
		float _checkPeriod = 0.1f;
		bool _paused;
		bool _mute;
		int _singleShotIndex;
		int _multiShotIndex;
		int _localShots;
		int _explodeIndex;
		int _blastIndex;
		int _looseHealthIndex;

		/// <summary>
		/// Each static entry point does nothing when no instance is alive; PlayerShoot only counts,
		/// and CheckShots turns the count into sound.
		/// </summary>
		public static void PlayerShoot()							{ if( singleton != null ) singleton._localShots++; }
		public static void LaserHit( Vector3 pos )					{ if( singleton != null ) singleton.Blast( pos ); }
		public static void EntityDestroyed( Vector3 pos )			{ if ( singleton != null ) singleton.Explode( pos ); }
		public static void PickUpObject()							{ if ( singleton != null ) singleton.Pickup(); }
		public static void ShieldUp()								{ if ( singleton != null ) singleton.StartShield(); }
		public static void ShieldDown()								{ if ( singleton != null ) singleton.StopShield(); }

		public static AudioController singleton
		{ get { return _singleton; } }
		
		void DestroySingleton()
		{
			if( _singleton == this )
				_singleton = null;
		}
		
		void AwakeSingleton()
		{
			if( _singleton != null && _singleton != this ) {
				// A duplicate destroys its whole GameObject and leaves the existing instance in
				// place.
				Destroy( this.gameObject );
				UnityEngine.Debug.LogWarning( "Beware, attempted to create second instance of singleton class" );
			} else
				_singleton = this;
		}
		
		void Awake()
		{
			Shuffle( ref	_singleShot );
			Shuffle( ref	_multiShot );
			Shuffle( ref	_explode );
			Shuffle( ref	_blast );
			Shuffle( ref	_looseHealth );
			AwakeSingleton();
		}

		void Start()
		{
			var p = Player.instance;

			// Player.instance is a GameObject here; without one the local source goes on this
			// object.
			_localSrc	= ( p == null ? gameObject : p ).AddComponent<AudioSource>();
			_localSrc.bypassListenerEffects = true;

			var cam = CameraController.singleton;
			var camg = cam == null ? gameObject : cam.gameObject;

			if( camg.GetComponent<AudioListener>() == null )
				camg.AddComponent<AudioListener>();

			// The filter sits on the object holding the AudioListener, so it acts as a listener
			// effect: the local and pause sources bypass it, while positional clips and music are
			// filtered while a shield is up.
			_shieldFilter	= camg.AddComponent<AudioHighPassFilter>();
			_shieldFilter.cutoffFrequency = 2000.0f;
			_shieldFilter.enabled = false;

			_musicSrc	= ( camg == null ? gameObject : camg ).AddComponent<AudioSource>();
			_musicSrc.clip = _inGameMusic;
			_musicSrc.loop = true;
			_musicSrc.Play();

			if( Manager.singleton != null )
			{
				var mg	= Manager.singleton.gameObject;
				// Reuses an AudioSource already on the Manager's object, else adds one here; it
				// starts paused so only the paused setter plays it.
				_pauseSrc	= mg.GetComponent<AudioSource>();
			
				if( _pauseSrc == null )
					_pauseSrc	= gameObject.AddComponent<AudioSource>();
			}

			if( _pauseSrc != null )
			{
				_pauseSrc.Pause();
				_pauseSrc.bypassListenerEffects = true;
			}

			// Re-applies both setters now that the sources exist, pushing the stored values onto
			// them.
			volume	= _volume;
			mute	= _mute;

			var pe = Player.singleton;

			if( pe != null )
			{
				pe.onEntityGetDamageEvent +=	RemHealth;
				pe.onEntityGetHealthEvent +=	AddHealth;
			}

			StartCoroutine( CheckShots() );
			paused	= false;
		} 

		void OnDestroy()
		{
			var hitable = Player.singleton;

			if( hitable != null )
			{
				hitable.onEntityGetDamageEvent -= RemHealth;
				hitable.onEntityGetHealthEvent -= AddHealth;
			}

			DestroySingleton();
		}

		public bool paused
		{
			get { return _paused; }
			set
			{
				_paused	= value;

				if( value )
				{
					if( _localSrc != null )
						_localSrc.Pause();

					if( _musicSrc != null )
						_musicSrc.Pause();

					if( _pauseSrc != null )
						_pauseSrc.UnPause();
				}
				else
				{
					if( _localSrc != null )
						_localSrc.UnPause();

					if( _musicSrc != null )
						_musicSrc.UnPause();

					if( _pauseSrc != null )
						_pauseSrc.Pause();
				}
			}
		}

		public float volume
		{
			get { return _volume; }
			set
			{
				_volume		= Mathf.Clamp01( value );

				// Example: volume 0.5 gives the local source 0.2 and music 0.15, while DistPlay
				// uses the unscaled 0.5.
				if( _localSrc != null )
					_localSrc.volume = _volume * 0.4f;

				if( _musicSrc != null )
					_musicSrc.volume = _volume * 0.3f;
			}
		}

		public bool mute
		{
			get { return _mute; }
			set
			{
				_mute	= value;

				if( _localSrc != null )
					_localSrc.mute	= value;

				if( _musicSrc != null )
					_musicSrc.mute	= value;
			}
		}

		void DistPlay( AudioClip clip, Vector3 pos )
		{
			// PlayClipAtPoint makes its own temporary source that the mute setter never reaches,
			// so mute is checked here.
			if( _mute ) return;
			AudioSource.PlayClipAtPoint( clip, pos, _volume );
		}

		/// <summary>
		/// Example with 7 shots: a multi-shot clip, count 4, wait 0.1/12 s; another multi-shot,
		/// count 1, wait 0.1/3 s; then one single shot and a 0.1 s wait. Exactly 3 shots play one
		/// multi-shot clip with no wait.
		/// </summary>
		private IEnumerator LocalFire( int count )
		{
			// Multi-fire required for a bunch of shots in a short time
			while( count > 2 )
			{
				_localSrc.PlayOneShot( _multiShot[ _multiShotIndex ] );
				_multiShotIndex = ( _multiShotIndex + 1 ) % _multiShot.Count;
				count -= 3; // clip length divided by number of shots available from each clip
				if( count > 0 )
					yield return new WaitForSeconds( _checkPeriod / ( count * 3 ) );
			}

			for( int i = 0; i < count; ++i )
			{
				_localSrc.PlayOneShot( _singleShot[ _singleShotIndex ] );
				_singleShotIndex = ( _singleShotIndex + 1 ) % _singleShot.Count;
				yield return new WaitForSeconds( _checkPeriod / count );
			}

			yield break;
		}

		private IEnumerator CheckShots()
		{
			for(;;)
			{
				// Shots collect over two check periods, 0.2 s by default, between flushes; the
				// counter is reset after the burst coroutine has its own copy.
				yield return new WaitForSeconds( _checkPeriod );

				if( _localShots != 0 )
				{
					StartCoroutine( LocalFire( _localShots ) );
					_localShots		= 0;
				}

				yield return new WaitForSeconds( _checkPeriod );
			}
		}

		void Explode( Vector3 pos )
		{
			// Plays the clip one unit from this object toward the event, so loudness does not fall
			// off with the event's distance; an event exactly here plays at this object.
			pos -= transform.position;

			DistPlay( _explode[ _explodeIndex ], transform.position + pos.normalized );
			_explodeIndex = ( _explodeIndex + 1 ) % _explode.Count;
		}

		void Blast( Vector3 pos )
		{
			DistPlay( _blast[ _blastIndex ], pos );
			_blastIndex = ( _blastIndex + 1 ) % _blast.Count;
		}

		void RemHealth()
		{
			_localSrc.PlayOneShot( _looseHealth[ _looseHealthIndex ] );
			_looseHealthIndex = ( _looseHealthIndex + 1 ) % _looseHealth.Count;
		}

		void Pickup()
		{
			_localSrc.PlayOneShot( _click );
		}

		void StartShield()
		{
			_localSrc.PlayOneShot( _startShield );
			_shieldFilter.enabled = true;
		}

		void StopShield()
		{
			_shieldFilter.enabled = false;
			_localSrc.PlayOneShot( _stopShield );
		}

		void AddHealth()
		{
			_localSrc.PlayOneShot( _gainHealth );
		}

		static void Shuffle( ref List<AudioClip> list )
		{
			// A null or empty list becomes a single null entry so the modulo indexing still works;
			// a single clip is left as is.
			if( list == null )
				list = new List<AudioClip>();

			if( list.Count == 0 )
			{
				list.Add( null );
				return;
			}

			if( list.Count < 2 ) return;

			// Each non-null clip appears four times, so three clips make a 12-entry cycle; if no
			// clip is non-null the original list is kept.
			List<AudioClip> copies = new List<AudioClip>();

			foreach( var clip in list ) {

				if( clip == null ) continue;

				copies.Add( clip );
				copies.Add( clip );
				copies.Add( clip );
				copies.Add( clip );
			}

			if( copies.Count < 2 ) return;

			list = copies;

			var count = list.Count;

			for( int i = 0; i < list.Count; ++i ) {

				// Random.Range with int arguments excludes count, so each slot swaps with a random
				// element from itself onward, a Fisher–Yates shuffle.
				int other = Random.Range( i, count );

				var tmp = list[ i ];

				list[ i ] = list[ other ];
				list[ other ] = tmp;
			}
		}
	}
}
