/*
 * Grows the shield from unit scale to fifteen times over animationTime on its first Update and
 * holds it while the elapsed time stays within activeTime. It then shrinks the shield back, plays
 * the shield-down sound and destroys the object once the shrink has had time to run.
 * Player.AddShieldForDuration sets activeTime, and extends it for a shield already present.
 */
using System.Collections;
using UnityEngine;

namespace Game.Entities
{

    [RequireComponent(typeof(SphereCollider))]
    public class ShieldPowerup : MonoBehaviour
    {
        [SerializeField] private float animationTime;

        private Vector3 START_SCALE = new Vector3(1, 1, 1);
        private Vector3 END_SCALE = new Vector3(15, 15, 15);
        public const string PREFAB_NAME = "Entities/Powerups/ShieldPowerup";
        private SphereCollider _sphereCollider;
        private float _startTime;
        private float _activeTime;

        public float activeTime
        {
            get { return _activeTime; }
            set { _activeTime = value; }
        }

        private void Start()
        {
            _sphereCollider = GetComponent<SphereCollider>();
            Utils.AudioController.ShieldUp();
        }

        private void Update()
        {
            // A zero start time marks the first Update, which records the start and launches the
            // grow animation.
            if (_startTime == 0)
            {
                _startTime = Time.time;
                StartCoroutine(DoScale(START_SCALE, END_SCALE, animationTime));
            }

            // activeTime is read every frame, so time added while the shield is up pushes back the
            // shrink.
            if (Time.time - _startTime > activeTime)
            {
                StartCoroutine(DoScale(END_SCALE, START_SCALE, animationTime));
                // The delay equals the shrink time so the coroutine can finish first; disabling
                // the component stops Update from repeating this block.
                Destroy(gameObject, animationTime);
                Utils.AudioController.ShieldDown();
                enabled = false;
            }
        }
        
        private IEnumerator DoScale(Vector3 start, Vector3 end, float totalTime)
        {
            var t = 0.0f;
            do
            {
                transform.localScale = Vector3.Lerp(start, end, t / totalTime);
                yield return null;
                t += Time.deltaTime;
            } while (t < totalTime);
            transform.localScale = end;
        }
    }
}
