/*
 * Connects the player's fire event to whichever ranged weapon is currently held. Awake caches the
 * PlayerController. OnEnable and OnDisable add and remove FireWeapon on its OnFireWeapon event,
 * and FireWeapon passes the call on to the held weapon's Shoot. EquipAndInstantiateWeapon spawns a
 * weapon prefab under the hand transform and replaces any weapon already held. HasWeaponEquipped
 * reports whether one is held.
 */
using Game;
using UnityEngine;

namespace Player
{
    [RequireComponent(typeof(PlayerController))]
    public class PlayerWeaponController : MonoBehaviour
    {
        private Weapon.RangedWeaponController _rangedWeaponController;
        private PlayerController _player;
        public Transform hand;


        private void Awake()
        {
            _player = GetComponent<PlayerController>();
        }

        private void OnEnable()
        {
            _player.OnFireWeapon += FireWeapon;
        }

        private void OnDisable()
        {
            _player.OnFireWeapon -= FireWeapon;
        }

        public void FireWeapon()
        {
            if (_rangedWeaponController)
            {
                var moveDirection = GetComponent<PlayerController>().transform.forward;
                _rangedWeaponController.Shoot();
                // Draws the player's forward direction from the muzzle in the Scene view, as a
                // debug aid only.
                Debug.DrawRay(_rangedWeaponController.GetMuzzlePosition(), moveDirection);
            }
        }

        public void EquipAndInstantiateWeapon(InventoryManager.Weapon weapon)
        {
            if (!hand)
                throw new MissingReferenceException("Hand not set in PlayerWeaponController");

            // With worldPositionStays false, the prefab's own local position and rotation are
            // applied relative to the hand.
            var instance = Instantiate(weapon.GetPrefab(), hand, false);
            if (_rangedWeaponController)
                Destroy(_rangedWeaponController.gameObject);

            _rangedWeaponController = instance.GetComponent<Weapon.RangedWeaponController>();
        }

        public bool HasWeaponEquipped()
        {
            return _rangedWeaponController;
        }
    }
}
