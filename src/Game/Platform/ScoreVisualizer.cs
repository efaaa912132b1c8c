/*
 * Animates score changes as a left-to-right sweep: a '*' cursor moves across a 20-character,
 * right-aligned field, revealing the new score behind it one character per updatePeriod.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Game.Gadgets;

namespace Game.Platform {
    [RequireComponent(typeof(Text))]
    public class ScoreVisualizer : MonoBehaviour {

        Text			_textField ;
        IEnumerator     _routine;

        const int		_scoreWidth = 20;
        const char		_filler = '*';
        char[]          _displayed;
        char[]			_show ;
        int				_offset ;

        bool			_startover ;
        public float	updatePeriod = 0.1f;
        
		void Start() {

            _textField = GetComponentInChildren <Text>();

            if (Score.singleton == null || _textField == null) {
                Debug.LogError("Unable to setup Score display.");
                return;
            }

            string init = _textField.text.PadLeft(_scoreWidth , ' ');
            _displayed = init.ToCharArray();
            _show = init.ToCharArray();

            Score.singleton.onScoreChangedEvent += ScoreChanged;
            
        }

        void OnDestroy() {

            if(Score.singleton != null)
                Score.singleton.onScoreChangedEvent -= ScoreChanged;

            if (_routine != null)
                StopCoroutine(_routine);
        }

		void ScoreChanged(uint newscore) {
			// A uint has at most ten digits, so padding always gives exactly 20 characters, which
			// the index loops rely on.
			_show = newscore.ToString().PadLeft(_scoreWidth, ' ').ToCharArray();
			_startover = true ;
			
			// A score arriving mid-sweep only sets _startover; the running sweep reads the new
			// _show and makes one more pass after its pause.
			if (_routine == null) {
				StartCoroutine( _routine = Routine());
			}
		}

		IEnumerator Routine() {

			while(_startover) {
				_startover = false ;

				_offset = 1 ;
				// Skips positions blank in both texts. Going from "0" to "1234", the sweep starts
				// at index 16 and takes four steps, then writes the last digit and pauses 0.5 s at
				// the default period.
				while(_offset < _scoreWidth && _show[_offset] == ' ' && _displayed[_offset] == ' ')
					_offset ++;
				
				while (_offset < _scoreWidth) {

					_displayed[_offset-1] = _show[_offset-1] ;
					_displayed[_offset] = _filler ;

					_textField.text = new string(_displayed);
					yield return new WaitForSeconds(updatePeriod);
                    
                    _offset++ ;
				} 

				_displayed[_offset-1] = _show[_offset-1];
				_textField.text = new string(_displayed);
				yield return new WaitForSeconds(5*updatePeriod);
			}
			
			_routine = null ;
		}
	}
}
