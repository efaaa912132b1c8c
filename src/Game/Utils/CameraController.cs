/*
 * Follows Player.instance at the offset adjustment, easing toward it each frame and, while
 * panInMotion is set, turning to face it in LateUpdate. Zoom input moves the offset one unit along
 * its own direction within minDist and maxDist, and camera-mode input steps through four pan and
 * static combinations. Start subscribes to GameInput.singleton, so that instance must exist first.
 */
namespace Game.Utils
{
	using UnityEngine;

	public class CameraController: MonoBehaviour
	{
		private static CameraController _singleton = null;
		public bool panInMotion = true;
		public bool cameraIsStatic;
		GameObject _target;
		public Vector3 adjustment = new Vector3(0f, 10.0f, -6.5f);
		public float maxDist = 50f;
		public float minDist = 2f;

		public static CameraController singleton
		{ get { return _singleton; } }
		
		void DestroySingleton()
		{
			if( _singleton == this )
				_singleton = null;
		}
		
		void AwakeSingleton()
		{
			if( _singleton != null && _singleton != this ) {
				Destroy( gameObject );
				Debug.LogWarning( "Beware, attempted to create second instance of singleton class" );
			} else
				_singleton = this;
		}

		void Awake()
		{
			AwakeSingleton();
		}

		void Start ()
		{
			_target = Game.Logic.Entities.Player.instance;
			
			GameInput.singleton.onZoomIn += ZoomIn;
			GameInput.singleton.onZoomOut += ZoomOut;
			GameInput.singleton.onCameraMode += ChangeMode;
		}
		void Update()
		{
			if(cameraIsStatic)
			{
				return;
			}
			else
			{
				// When time is stopped the step falls back to 1/50 s so following continues; each
				// frame closes delta×8 of the remaining gap, about 13% at 60 fps.
				float delta	= Time.timeScale > 0 ? Time.deltaTime : 1f/50f;
				var nextPos = _target.transform.position + adjustment;
				transform.position = Vector3.Lerp(transform.position, nextPos, delta * 8f);
			}
		}

		void LateUpdate()
		{
			if(panInMotion)
			{
				transform.LookAt(_target.transform, Vector3.up);
			}
		}

		void OnDestroy()
		{
			if( GameInput.singleton == null ) 
				return;

			GameInput.singleton.onZoomIn -= ZoomIn;
			GameInput.singleton.onZoomOut -= ZoomOut;
			GameInput.singleton.onCameraMode -= ChangeMode;
		}
		void ZoomIn()
		{
			if(cameraIsStatic) return;
			// Example: the default offset (0, 10, -6.5) has length about 11.93, and one zoom in
			// shortens it to about 10.93.
			Vector3 newAdjust = adjustment - adjustment.normalized;
			if(newAdjust.magnitude < minDist) newAdjust = newAdjust.normalized * minDist;
			adjustment = newAdjust;
		}

		void ZoomOut()
		{
			if(cameraIsStatic) return;
			Vector3 newAdjust = adjustment + adjustment.normalized;
			if(newAdjust.magnitude > maxDist) newAdjust = newAdjust.normalized * maxDist;
			adjustment = newAdjust;

		}

		void ChangeMode()
		{
			// Cycle from the default: panning and moving, then neither, then static only, then
			// panning and static, then back.
			if( panInMotion &&  cameraIsStatic ) cameraIsStatic = false;
				else if( panInMotion && !cameraIsStatic ) panInMotion = false;
				else if(!panInMotion && !cameraIsStatic ) cameraIsStatic = true;
				else if(!panInMotion &&  cameraIsStatic ) panInMotion = true;
		
			Debug.Log("Camera is " + ( panInMotion ? "Panning": "NonPanning")
			+ " and " + ( cameraIsStatic ? "Static": "NonStatic"));
		}

	}
}
