/*
 * Gadget that gives the player a shield when applied; its duration defaults to 5 and is replaced
 * by the source entity's duration in Set.
 */
using UnityEngine;

namespace Game.Gadgets {
	public class Shield : Gadget {
		private float _duration = 5;

		public override string GetSpriteName() {
			return "Sprites/Shield";
		}

		public override void Apply() {
			Logic.Entities.Player.singleton.AddShieldForDuration(_duration);
		}

		public override void Set(Logic.Entities.GadgetEntity initfrom) {
			_duration = initfrom.duration;
		}
	}
}
