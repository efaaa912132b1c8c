/*
 * Defines the abstract gadget kept in the gadget tray, plus a factory that builds a HealthKit or
 * Shield from a picked-up GadgetEntity's type, plays the pickup sound and copies the entity's
 * settings in through Set.
 */
using UnityEngine;

namespace Game.Gadgets
{
	[System.Serializable]
	public abstract class Gadget
	{
		public enum Type
			{
			HealthKit,
			Shield}

		;
		public static bool TryCreateGadget(Logic.Entities.GadgetEntity createfrom, out Gadget gadget)
			{
			gadget = null;
			switch (createfrom.gadgetType) {
				case Type.HealthKit:
					gadget = new HealthKit();
					break;
				case Type.Shield:
					gadget = new Shield();
					break;
				default:
					return false;
				}

			Utils.AudioController.PickUpObject();

			gadget.Set(createfrom);
			return true;
			}

		public abstract string GetSpriteName();

		public abstract void Apply();

		public abstract void Set(Logic.Entities.GadgetEntity initfrom);
		}
}
