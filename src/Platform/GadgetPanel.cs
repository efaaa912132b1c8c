/*
 * Fills three GadgetItem slots in order as GadgetTray reports new gadgets, and lets the number
 * keys 1 to 3, and the first three gadget keys of GameInput, use the matching slot. GadgetTray
 * and GameInput singletons must already exist at Start, since their events are subscribed there.
 */
using UnityEngine;
using Game.Gadgets;
using Game.Utils;

namespace Platform {
	public class GadgetPanel : MonoBehaviour {

		[SerializeField]
		GadgetItem firstItem;

		[SerializeField]
		GadgetItem secondItem;

		[SerializeField]
		GadgetItem thirdItem;

		// Use this for initialization
		void Start () {
			GadgetTray.singleton.onGadgetAddedEvent  += OnGadgetAdded;
			GameInput.singleton.onGadgetSelect += OnGadgetClicked;
        }

		void Update() {
			if(Input.GetKeyDown(KeyCode.Alpha1))
				firstItem.GadgetClicked();
			if(Input.GetKeyDown(KeyCode.Alpha2))
				secondItem.GadgetClicked();
			if(Input.GetKeyDown(KeyCode.Alpha3))
				thirdItem.GadgetClicked();
        }

		/// <summary>
		/// Puts the gadget in the first empty slot, checked in order; when all three are full the
		/// gadget is not kept by this panel.
		/// </summary>
		public void OnGadgetAdded(Gadget newGadget) {
			if(firstItem.isEmpty()) {
				firstItem.AddGadget(newGadget);
			} else if(secondItem.isEmpty()) {
				secondItem.AddGadget(newGadget);
			} else if(thirdItem.isEmpty()) {
				thirdItem.AddGadget(newGadget);
			}
		}

		public void OnGadgetClicked(int gadgetId) {
			if(gadgetId == 0)
				firstItem.GadgetClicked();
			else if(gadgetId == 1)
				secondItem.GadgetClicked();
			else if(gadgetId == 2)
				thirdItem.GadgetClicked();
		}

		public bool hasPlaceForAnotherItem() {
			return firstItem.isEmpty() || secondItem.isEmpty() || thirdItem.isEmpty();
		}

	}
}
