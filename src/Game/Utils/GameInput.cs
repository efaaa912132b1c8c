/*
 * Abstract base for input sources, reached through one static singleton. Subclasses read devices
 * and call the protected helpers, which record button state and raise the matching events; other
 * components subscribe to those events and read looksAt and moveAt, which return zero unless a
 * subclass overrides the getters. Awake registers the instance, loads the key map and clears
 * paused; OnDestroy saves the key map and releases the singleton.
 */
namespace Game.Utils
{
	using Vector2 = UnityEngine.Vector2;
	using Vector3 = UnityEngine.Vector3;
	using Particle = UnityEngine.ParticleSystem;
	using RaycastHit = UnityEngine.RaycastHit;
	using Input = UnityEngine.Input;
	using KeyCode = UnityEngine.KeyCode;
	using Debug = UnityEngine.Debug;
	using Camera = UnityEngine.Camera;
	using Physics = UnityEngine.Physics;
	using Rect = UnityEngine.Rect;
	using Mathf = UnityEngine.Mathf;
	using MonoBehaviour = UnityEngine.MonoBehaviour;
	using PlayerPrefs = UnityEngine.PlayerPrefs;

	public abstract class GameInput: MonoBehaviour
	{
		protected static GameInput _singleton = null;

		protected bool _primaryDown = false;
		protected bool _secondaryDown = false;

		public event TrayItemSelect onWeaponSelect;
		public event TrayItemSelect onGadgetSelect;
		public event WeaponAction onPrimaryFire;
		public event WeaponAction onPrimaryRelease;

		public event WeaponAction onSecondaryFire;
		public event WeaponAction onSecondaryRelease;
		public event CameraAction onZoomIn;
		public event CameraAction onZoomOut;

		public event CameraAction onCameraMode;
		public event PauseAction onPause;
		public event PauseAction onExit;
		public event PauseAction onRescue;
		public event PauseAction onUnPause;

		public Vector3 looksAt		{ get { return GetLooksAt(); } }
		public Vector2 moveAt		{ get { return GetMoveAt(); } }
		public bool primaryDown		{ get { return _primaryDown; } }
		public bool secondaryDown	{ get { return _secondaryDown; } }

		/// <summary>
		/// Subclasses may override it; Awake sets it to false on every instance.
		/// </summary>
		public virtual bool paused { get; set; }

		/// <summary>
		/// The flag changes before the event is raised, so handlers reading primaryDown or
		/// secondaryDown see the new state.
		/// </summary>
		protected void PrimaryDown() { _primaryDown = true; if( onPrimaryFire != null ) onPrimaryFire(); }
		protected void PrimaryUp() { _primaryDown = false; if( onPrimaryRelease != null ) onPrimaryRelease(); }
		protected void SecondaryDown() { _secondaryDown = true; if( onSecondaryFire != null ) onSecondaryFire(); }
		protected void SecondaryUp() { _secondaryDown = false; if( onSecondaryRelease != null ) onSecondaryRelease(); }
		protected void ZoomIn() { if( onZoomIn != null ) onZoomIn(); }
		protected void ZoomOut() { if( onZoomOut != null ) onZoomOut(); }
		protected void CameraMode() { if( onCameraMode != null ) onCameraMode(); }
		protected void Pause() { if( onPause != null ) onPause(); }
		protected void UnPause() { if( onUnPause != null ) onUnPause(); }
		protected void Exit() { if( onExit != null ) onExit(); }
		protected void Rescue() { if( onRescue != null ) onRescue(); }
		protected void Gadget( int index ) { if( onGadgetSelect != null ) onGadgetSelect( index ); }
		protected void Weapon( int index ) { if( onWeaponSelect != null ) onWeaponSelect ( index ); }
		protected virtual Vector3 GetLooksAt() { return Vector3.zero; }
		protected virtual Vector2 GetMoveAt() { return Vector2.zero; }

		public static GameInput singleton
		{ get { return _singleton; } }

		protected void DestroySingleton()
		{
			if( _singleton == this )
				_singleton = null;
		}

		protected void AwakeSingleton()
		{
			if( _singleton != null && _singleton != this ) {
				// Only this component is destroyed, not its GameObject; the rest of Awake still
				// runs and calls LoadKeyMap on the existing singleton.
				Destroy( this );
				Debug.Log( "Beware, attempted to create second instance of singleton class" );
			} else
				_singleton = this;
		}
	
		void Awake()
		{
			AwakeSingleton();
			singleton.LoadKeyMap();
			paused = false;
		}
	
		void OnDestroy()
		{
			singleton.SaveKeyMap();
			DestroySingleton();
		}
		
		/// <summary>
		/// Empty here; Awake and OnDestroy call them on the singleton.
		/// </summary>
		protected virtual void LoadKeyMap() { }
		protected virtual void SaveKeyMap() { }
	}
}
