/*
 * Mirrors the player's health in a child Slider, copying both maximum and current health every
 * frame so that changes to max health also show.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Logic.Entities;

namespace Platform {
	public class PlayerHealthVisualizer : MonoBehaviour {

	    [SerializeField] Slider _slider ;

	    // Use this for initialization
	    void Start () {
			_slider = GetComponentInChildren <Slider>();
			_slider.minValue = 0f;
	    }
	
	    // Update is called once per frame
	    void Update () {
	        _slider.maxValue = Player.singleton.maxHealth;
	        _slider.value = Player.singleton.currentHealth;
	    }
	}
}
