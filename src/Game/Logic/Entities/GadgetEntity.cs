/*
 * Gadget pickup whose type and duration come from its EntitySetter; when the local player touches
 * it and the gadget panel has room, it hands itself to the gadget tray and destroys itself.
 */
using UnityEngine;

namespace Game.Logic.Entities
{
	public class GadgetEntity : Entity
		{

		public Gadgets.Gadget.Type gadgetType;
		public float duration;
		private global::Platform.GadgetPanel panel;

		#region protected methods
		protected override void OnStart ()
			{
				base.OnStart ();
				// Uses the first GadgetPanel found in the scene.
				panel = ((global::Platform.GadgetPanel[])FindObjectsOfType (typeof(global::Platform.GadgetPanel))) [0];
			}

        /// <summary>
        /// Reset runs when the component is added in the editor; a trigger collider lets
        /// Entity.OnTriggerEnter detect the player.
        /// </summary>
        void Reset()
            {
            GetComponent<Collider>().isTrigger = true;
            }

		protected override void OnPlayerCollision ()
			{                
                if(index == Network.Controller.singleton.index)
                    {
                    if(panel.hasPlaceForAnotherItem()) 
                        {
                            Gadgets.GadgetTray.singleton.AddGadget(this);
                            Destroy(gameObject);
                        }
                    }
                }
		#endregion
		#region public methods
		public override void Set (EntitySetter es)
			{
			base.Set(es);
			gadgetType = es.gadgetType;
			duration = es.duration;
			}
		#endregion
		}
}
