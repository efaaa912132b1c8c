/*
 * Gadget that heals the player when applied; the heal amount defaults to 20 and is replaced by the
 * source entity's currentHealth in Set.
 */
namespace Game.Gadgets {
	public class HealthKit : Gadget {
		private float _healthBonus = 20;

		public override string GetSpriteName() {
			return "Sprites/HealthKit";
		}

		public override void Apply() {
			Logic.Entities.Player.singleton.Heal(_healthBonus);
		}

		public override void Set(Logic.Entities.GadgetEntity initfrom) {
			_healthBonus = initfrom.currentHealth;
		}
	}
}
