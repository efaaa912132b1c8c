/*
 * Holds the player's collected gadgets as one scene-wide instance. AddGadget turns a picked-up
 * gadget entity into a Gadget and raises onGadgetAddedEvent. ActivateItemWithIndex applies one
 * gadget and removes it from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Gadgets {
	public class GadgetTray : MonoBehaviour {
		static GadgetTray _singleton = null;
		public static GadgetTray singleton {
			get {
				return _singleton;
			}
		}

		public event GadgetAdded onGadgetAddedEvent;

		public const string InGameName = "GadgetTray";

		private List<Gadget> _gadgets = new List<Gadget>();
		public List<Gadget> gadgets {
			get {
				return _gadgets;
			}
		}

		public bool hasGadgets {
			get {
				return _gadgets.Count > 0;
			}
		}

		/// <summary>
		/// When the singleton gets destroyed, clear it.
		/// </summary>
		protected void DestroySingleton() {
			if(_singleton == this)
				_singleton = null;
		}

		/// <summary>
		/// If the singleton is not set, set it. Destroy self otherwise.
		/// </summary>
		protected void AwakeSingleton() {
			// A later instance destroys its own GameObject, so the first tray to wake stays the
			// singleton while it lives.
			if(_singleton != null && _singleton != this) {
				GameObject.Destroy(gameObject);
				Debug.LogWarning("Beware, attempted to create second instance of singleton class");
			} else
				_singleton = this;
		}

		void Awake() {
			AwakeSingleton();
		}

		void OnDestroy() {
			DestroySingleton();
		}

		public void AddGadget(Logic.Entities.GadgetEntity ingameGadget) {
			Gadget g = null;
			// An entity that TryCreateGadget cannot turn into a gadget is dropped without raising
			// the event.
			if(Gadget.TryCreateGadget(ingameGadget, out g)) {
				_gadgets.Add(g);
				onGadgetAddedEvent(g);
			}
		}

		public void ActivateItemWithIndex(int index) {
			// An out-of-range index changes nothing.
			if(index >= 0 && index < _gadgets.Count) {
				_gadgets[index].Apply();
				_gadgets.RemoveAt(index);
			}
			Invalidate();
		}

		void Invalidate() {
		}
	}
}
