/*
 * Flashes full-screen child images when the local player is healed, damaged or dies, by animating
 * each image's alpha in coroutines run on this component. Start finds the Heal, Damage and
 * GameOver images by name, wraps each in a DisplayedImage and subscribes to the matching player
 * events. On death it shows the game-over image and a finish button, turns the damage tint into a
 * lasting overlay and stops reacting to heals. The button quits through Manager; without the
 * button or the game-over image, death quits the game at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Game.Logic.Entities;
using Game.Gadgets;
using Game.Network;

namespace Platform {
    public class HealthEventVisualizer : MonoBehaviour {

		/// <summary>
		/// Wraps one Image and runs its flash as a coroutine started on the parent, so the parent's
		/// StopAllCoroutines also stops it.
		/// </summary>
		class DisplayedImage {
			public const float StepTime = 0.05f;

			public readonly HealthEventVisualizer parent;
			public readonly Image img;

			public float maxAlpha;
			public float raiseTime;
			public float upTime;
			public float lowerTime;

			float _alpha;
			Coroutine _handler;

			/// <summary>
			/// Both references are required; the starting alpha is read from the image's current
			/// color.
			/// </summary>
			public DisplayedImage(HealthEventVisualizer p, Image i,
				float alpha = 0.2f, float raise = 0.2f, float up = 0.1f, float lower = 0.2f) {

				if (p == null)
					throw new System.ArgumentNullException("Parent");

				if (i == null)
					throw new System.ArgumentNullException("Image");

				this.parent = p;
				this.img = i;

				this.maxAlpha = alpha;
				this.raiseTime = raise;
				this.upTime = up;
				this.lowerTime = lower;

				Color c = img.color;
				_alpha = c.a;
			}

			/// <summary>
			/// Triggers image flash.
			/// minAlpha waits for raise seconds to increse 
			/// alpha up to maxAlpha then hold for up seconds
			/// and then finally fading out for lower seconds.
			/// Successive calls to Show before finishing will restart the sequence.
			/// </summary>
			public void Show() {
				// Stopping the previous run first keeps two coroutines from changing the alpha at
				// once; the new run starts from the current alpha, not from zero.
				if(_handler != null)
					parent.StopCoroutine(_handler);
				_handler = parent.StartCoroutine(Blink());
			}

			/// <summary>
			/// Stops any flash sequence playing and quits also critical
			/// alert by setting alpha to 0 (instantly).
			/// </summary>
			public void Hide() {
				if(_handler != null)
					parent.StopCoroutine(_handler);
				SetAlpha(0f);
			}

			/// <summary>
			/// Sets alpha to specified value
			/// </summary>
			/// <param="alpha">alpha channel value</param>
			public void SetAlpha(float alpha) {
				Color c = img.color;
				_alpha = c.a = Mathf.Clamp01(alpha);
				img.color = c;
			}

			/// <summary>
			/// Alpha rises by maxAlpha/raiseTime*StepTime per step; for the heal image that is
			/// 0.4/0.2*0.05 = 0.1 every 0.05 s, so four steps reach 0.4. It then holds for upTime
			/// and falls by 0.4/0.1*0.05 = 0.2 per step to zero. Realtime waits keep this timing
			/// independent of Time.timeScale.
			/// </summary>
			IEnumerator Blink() {
                float alphaStep = (maxAlpha / raiseTime) * StepTime;
				while(_alpha < this.maxAlpha) {
                    SetAlpha(_alpha + alphaStep);
					yield return new WaitForSecondsRealtime(StepTime);
				}
				
				yield return new WaitForSecondsRealtime(this.upTime);

				alphaStep = (this.maxAlpha / this.lowerTime) * StepTime;
				while(_alpha > 0f) {
					SetAlpha(_alpha - alphaStep);
					yield return new WaitForSecondsRealtime(StepTime);
				}
			}
		}


		const string HealName = "Heal";
		const string DamageName = "Damage";
		const string GameOverName = "GameOver";

		public const string InGameName = "HealthEvent";

		DisplayedImage _heal ;
		DisplayedImage _damage ;
		DisplayedImage _gameOver ;
		Button _finish ;
		
		bool _died ;

		// Use this for initialization
		void Start () {
			this.name = InGameName;
			Player.singleton.onEntityDiedEvent += OnPlayerDied;

            Image[] imgs = GetComponentsInChildren<Image>();
            foreach(Image i in imgs) {

                if(i == null)
                    continue;
			
			    i.enabled = true ;

			    switch(i.name){
			    case HealName:
					// A second child image with the same name is ignored; only the first one found
					// is wrapped and subscribed.
					if(_heal != null)
						break ;
				    Player.singleton.onEntityGetHealthEvent += OnPlayerHealed ;
				    _heal = new DisplayedImage(this, i, 0.4f, 0.2f, 0.1f, 0.1f);
				    _heal.Hide();
                    break;
                case DamageName: 
					if(_damage != null)
						break ;
				    Player.singleton.onEntityGetDamageEvent += OnPlayerDamaged ;
				    _damage = new DisplayedImage(this, i, 0.2f, 0.1f, 0.1f, 0.1f);
				    _damage.Hide();
                    break;
                case GameOverName:
					if(_gameOver != null)
						break ;
				    // Fades in by 0.05 per step over about a second, then holds for an infinite
				    // upTime, so it never fades out.
				    _gameOver = new DisplayedImage(this, i, 1f, 1f, float.PositiveInfinity, 0f );
				    _gameOver.Hide();
				    i.enabled = false;
                    break ;
			    }
            }

            _finish = GetComponentInChildren<Button>();
            if (_finish != null)
                _finish.enabled = false;
		}
	
		void OnPlayerDamaged() {
			_damage.Show();
		}
	
		void OnPlayerHealed() {
		    _heal.Show() ;
        }

        void OnPlayerDied() {
		    // Ignores repeated death events, so the finish listener is added only once.
		    if(_died)
				return ;
			_died = true ;

            if (_finish == null || _gameOver == null) {
                Finish();
                return;
            }

            _gameOver.img.enabled = _finish.enabled = true ;
            _finish.onClick.AddListener(Finish);
		
		    _gameOver.Show();

		    if(_heal != null) {
		        Player.singleton.onEntityGetHealthEvent -= OnPlayerHealed ;
		        _heal.Hide();
				_heal = null ;
		    }
			// Rises from its current alpha to 0.6 by 0.03 per step and then stays up, since upTime
			// is now infinite.
			if(_damage != null) {
				Player.singleton.onEntityGetDamageEvent -= OnPlayerDamaged ;
				_damage.raiseTime = 1f ;
				_damage.maxAlpha = 0.6f ;
				_damage.upTime = float.PositiveInfinity ;
				_damage.Show();
			}
        }

        void Finish() {
            Manager.singleton.MenuQuitGame();
        }

        void OnDestroy() {

            // Every flash runs on this component, so this stops them all before the alphas are
            // reset and the events are unsubscribed.
            StopAllCoroutines();

            if (Player.singleton == null)
                return;

		    if(_heal != null) {
		        _heal.Hide();
		        Player.singleton.onEntityGetHealthEvent -= OnPlayerHealed ;
		    }
			if(_damage != null) {
				_damage.Hide();
				Player.singleton.onEntityGetDamageEvent -= OnPlayerDamaged ;
			}
		    if(_gameOver != null)
				_gameOver.Hide();
		    Player.singleton.onEntityDiedEvent -= OnPlayerDied ;
        }
    }
}
