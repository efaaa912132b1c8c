/*
 * Turns keyboard and mouse state into GameInput actions each frame, using a KeyMap that can be
 * saved as JSON under the persistent data path and loaded back. Update fires the discrete actions
 * and eases the movement axes, leaving the result in _moveAt for GetMoveAt. GetLooksAt projects
 * the mouse onto the player's aim plane.
 */
using UnityEngine;
using System.IO;
using Game.Logic.Entities;
using Game.Utils;

namespace Game.Platform {
    public sealed class PCGameInput : GameInput {

        /// <summary>
        /// Serializable so JsonUtility can write and read it; zoomIn and zoomOut keep their default
        /// KeyCode.None, which hands zooming to the scroll wheel.
        /// </summary>
        [System.Serializable()]
        public class KeyMap {
            public KeyCode zoomIn;
            public KeyCode zoomOut;

            public KeyCode upKey = KeyCode.W;
            public KeyCode downKey = KeyCode.S;
            public KeyCode leftKey = KeyCode.A;
            public KeyCode rightKey = KeyCode.D;
            public KeyCode primaryKey = KeyCode.Mouse0;
            public KeyCode secondaryKey = KeyCode.Mouse1;
            public KeyCode exitKey = KeyCode.Escape;

            public KeyCode pauseKey = KeyCode.P;
            public KeyCode unPauseKey = KeyCode.O;

            public KeyCode rescueKey = KeyCode.R;

            public KeyCode[] weaponKey = {KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4};
            public KeyCode[] gadgetKey = {KeyCode.F1, KeyCode.F2, KeyCode.F3, KeyCode.F4, KeyCode.F5};

            public KeyCode cameraMode = KeyCode.F11;
        }

        /// <summary>
        /// Seconds a key must be held to swing an axis from 0 to 1.
        /// </summary>
        const float fullAxisSwing = 0.5f ;


        public KeyMap keyMap = new KeyMap();

        const string configFileName = "/PCKeyMap.bin";

        Vector2 _moveAt = Vector2.zero ;

        void Update() {
            // The scroll wheel zooms only while the matching zoom key is unassigned; once a key is
            // set, only that key zooms.
            if ((Input.GetAxis("Mouse ScrollWheel") > 0f && keyMap.zoomIn == KeyCode.None)
                || Input.GetKeyDown(keyMap.zoomIn))
                ZoomIn();
            if ((Input.GetAxis("Mouse ScrollWheel") < 0f && keyMap.zoomOut == KeyCode.None)
                || Input.GetKeyDown(keyMap.zoomOut))
                ZoomOut();
            if (Input.GetKeyDown(keyMap.cameraMode))
                CameraMode();

            // Unpause and exit are read before the paused check so they still work while paused;
            // everything below, including the pause key, is skipped while paused.
            if (Input.GetKeyDown(keyMap.unPauseKey))
                UnPause();

            if (Input.GetKeyDown(keyMap.exitKey))
                Exit();

            if (paused)
                return;

            if (Input.GetKeyDown(keyMap.pauseKey))
                Pause();

            if (Input.GetKeyDown(keyMap.rescueKey))
                Rescue();
            

            TreatAxis( keyMap.rightKey, keyMap.leftKey , ref _moveAt.x);
            TreatAxis( keyMap.upKey, keyMap.downKey, ref _moveAt.y);

            // A release counts only while _primaryDown is set, and it is checked before the press,
            // so within one frame the up is handled before a new down.
            if (_primaryDown && Input.GetKeyUp(keyMap.primaryKey))
                PrimaryUp();
            if (Input.GetKeyDown(keyMap.primaryKey))
                PrimaryDown();
            
            if (_secondaryDown && Input.GetKeyUp(keyMap.secondaryKey))
                SecondaryUp();
            if (Input.GetKeyDown(keyMap.secondaryKey))
                SecondaryDown();

            // The array index is passed on, so F1 selects gadget 0 and F5 gadget 4; weapon keys 1
            // to 4 map to 0 to 3 the same way.
            for(int i = 0 ; i < keyMap.gadgetKey.Length; ++i)
                if (Input.GetKeyDown(keyMap.gadgetKey[i]))
                    Gadget(i);
            for (int i = 0; i < keyMap.weaponKey.Length; ++i)
                if (Input.GetKeyDown(keyMap.weaponKey[i]))
                    Weapon(i);
        }

        protected override Vector2 GetMoveAt() {
            return _moveAt;
        }
        
        protected override Vector3 GetLooksAt() {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            float distance = 0f;
            if (Player.aimPlane.Raycast(ray, out distance)) {
                return ray.GetPoint(distance);
            }
            return GetOldLooksAt();
        }

        /// <summary>
        /// Used when the mouse ray misses the aim plane; it maps the mouse to a ground-plane offset
        /// from the screen centre. Viewport (0.5, 0.5) gives (0, 0, 0) and the top-right corner
        /// gives (0.5, 0, 0.5), and the turret position is added when there is one.
        /// </summary>
        Vector3 GetOldLooksAt() {
            Vector3 nv = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            nv.x -= 0.5f;
            nv.z = nv.y- 0.5f;
            nv.y = 0f;
            if (Player.turret != null)
                nv += Player.turret.position;
            return nv;
        }

        /// <summary>
        /// A held key moves the value by deltaTime/0.5 per frame, about 0.033 at 60 fps, so a full
        /// swing takes half a second; holding both keys cancels out. With no key held, the value
        /// drifts back by the same step and snaps to 0 once it is between -0.1 and 0.1, e.g. 0.12 →
        /// 0.087 → 0.
        /// </summary>
        void TreatAxis(KeyCode pos, KeyCode neg, ref float value) {
            bool oneKeyDown = false;
            float step = Time.deltaTime / fullAxisSwing;

            if (Input.GetKey(pos)) {
                oneKeyDown = true;
                value += step;
            }
            if (Input.GetKey(neg)) {
                oneKeyDown = true;
                value -= step;
            }

            if (oneKeyDown) {
                value = Mathf.Clamp(value, -1f, 1f);
            } else if (value >= 0.1f) {
                value -= step;
            } else if (value <= -0.1f) {
                value += step;
            } else { // -0.1 < value < 0.1
                value = 0f;
            }
        }

        /// <summary>
        /// Any read or parse error is swallowed; when no map results, the current one is kept and a
        /// warning is logged.
        /// </summary>
        protected override void LoadKeyMap() {
            string mapFileName = Application.persistentDataPath + configFileName;
            KeyMap keyMap = null;
            try {
                using (StreamReader loadReader = new StreamReader(File.Open(mapFileName, FileMode.Open))) {
                    keyMap = JsonUtility.FromJson<KeyMap>(loadReader.ReadToEnd());
                }
            } catch {
            }

            if (keyMap == null) {
                Debug.LogWarning("Unable to load saved keymap.");
            } else {
                this.keyMap = keyMap;
            }
        }

        /// <summary>
        /// FileMode.Create overwrites any earlier file; failures are logged, not thrown.
        /// </summary>
        protected override void SaveKeyMap() {
            if (keyMap == null)
                return;

            string mapFileName = Application.persistentDataPath + configFileName;
            try {
                using (StreamWriter saveWriter = new StreamWriter(File.Open(mapFileName, FileMode.Create))) {
                    saveWriter.Write(JsonUtility.ToJson(this.keyMap));
                }
                Debug.Log("Key map saved to: " + mapFileName);
            } catch {
                Debug.LogError("Unable to save key map");
            }
        }
	}
}
