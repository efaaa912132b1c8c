/*
 * Keeps the weapon HUD in step with the weapon tray. It listens for weapons added to the tray and
 * for weapon-select input, and remembers the pistol, the shotgun and the active weapon. Each
 * choice is pushed back through WeaponTray.SetActiveWeapon. Every frame it shows the matching
 * icon, with an ammo count for the shotgun.
 */
using Game.Weapons;
using Game.Utils;
using UnityEngine;
using UnityEngine.UI;
using Platform;

namespace Platform
{

    public class WeaponPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject shotgunGameObject;
        [SerializeField]
        private GameObject pistolGameObject;
        [SerializeField]
        private Text ammo;

        private Shotgun shotgun;
        private Pistol pistol;
        private Game.Weapons.Weapon activeWeapon;

        void Start()
        {
            //Subscribe events
            WeaponTray.singleton.onWeaponAddedEvent += OnWeaponAdded;
            GameInput.singleton.onWeaponSelect += OnWeaponClicked;
        }

        void Update()
        {
            // Until a weapon arrives, the pistol icon is shown.
            if (activeWeapon == null) {
                shotgunGameObject.SetActive(false);
                pistolGameObject.SetActive(true);
                return;
            }
            // An emptied weapon is replaced by whatever the tray reports as active.
            if (activeWeapon.numberOfProjectiles <= 0)
            {
                activeWeapon = WeaponTray.singleton.getActiveWeapon;
            }
            if (activeWeapon.type == Game.Weapons.Weapon.Type.Shotgun)
            {
                shotgunGameObject.SetActive(true);
                pistolGameObject.SetActive(false);
                // Only the shotgun shows an ammo count.
                ammo.text = "" + activeWeapon.numberOfProjectiles;
            }
            else {
                shotgunGameObject.SetActive(false);
                pistolGameObject.SetActive(true);
                ammo.text = "";
            }
        }

        public void OnWeaponAdded(Game.Weapons.Weapon newWeapon)
        {
            //Override current attack with new weapon
            if (activeWeapon == null) {
                activeWeapon = newWeapon;
                WeaponTray.singleton.SetActiveWeapon(activeWeapon);
            }

            if (newWeapon.type == Game.Weapons.Weapon.Type.Pistol)
            {
                pistol = newWeapon as Pistol;

                activeWeapon = pistol;
                WeaponTray.singleton.SetActiveWeapon(activeWeapon);
            } else if (newWeapon.type == Game.Weapons.Weapon.Type.Shotgun) {
                shotgun = newWeapon as Shotgun;
                activeWeapon = shotgun;
                WeaponTray.singleton.SetActiveWeapon(activeWeapon);
            }
        }

        public void OnWeaponClicked(int weaponId) {
            // Id 0 selects the pistol and id 1 the shotgun, the latter only while it has ammo; any
            // other case returns without touching the tray.
            if (weaponId == 0 && pistol != null)
            {
                activeWeapon = pistol;
            }
            else if (weaponId == 1 && shotgun != null && shotgun.hasProjectiles)
            {
                activeWeapon = shotgun;
            }
            else return;
            WeaponTray.singleton.SetActiveWeapon(activeWeapon);
        }
    }
}
