/*
 * Weapon pickup whose type and ammo count come from its EntitySetter; a player collision adds it
 * to the weapon tray when its index is the local player's.
 */
using UnityEngine;

namespace Game.Logic.Entities
{
	public class WeaponEntity : Entity
		{

		public Weapons.Weapon.Type weaponType;
        public float projectilesAmount;


		#region protected methods

        void Reset()
            {
            GetComponent<Collider>().isTrigger = true;
            }

		protected override void OnPlayerCollision ()
			{
                if(index == Network.Controller.singleton.index)
                    Weapons.WeaponTray.singleton.AddWeapon(this);
                // Destroyed on any player touch, whoever owns it.
                Destroy(gameObject);
                }
		#endregion
		#region public methods
		public override void Set (EntitySetter es)
			{
				base.Set(es);
				weaponType = es.weaponType;
                projectilesAmount = es.projectilesAmount;
           }
		#endregion
		}
}
