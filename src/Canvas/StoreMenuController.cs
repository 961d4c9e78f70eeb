/*
 * Runs the weapon store: it builds one WeaponButton per inventory weapon, tracks which weapon is
 * selected, and turns clicks into unlock, equip and upgrade attempts through InventoryManager. The
 * selection lives in _selectedWeapon and is mirrored to the preview, the status panel and each
 * button's selected look. Each time the menu is enabled, the selection resets to the weapon stored
 * as equipped. Results of store actions go out through the three events.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Canvas
{
    public class StoreMenuController : MonoBehaviour
    {
        public WeaponButton weaponButtonPrefab;
        
        /// <summary>
        /// Filled once in Start, in the order GetWeapons returns; ClickSelectedWeapon searches it
        /// by weapon type.
        /// </summary>
        private List<WeaponButton> _weaponButtons;
        private Transform _weaponContent;
        private WeaponPreviewController _weaponPreviewController;
        private WeaponStatusController _weaponStatusController;
        private InventoryManager.Weapon _selectedWeapon;

        public event Action<InventoryManager.WeaponType> OnWeaponCannotAfford;
        public event Action<InventoryManager.WeaponType> OnWeaponUnlocked;
        public event Action<InventoryManager.WeaponType> OnWeaponEquipped;

        private void Awake()
        {
            _weaponPreviewController = GetComponentInChildren<WeaponPreviewController>();
            _weaponStatusController = GetComponentInChildren<WeaponStatusController>();
            // GameObject.Find searches the whole scene for an active object with this name, so
            // that object must exist and be active when Awake runs.
            _weaponContent = GameObject.Find("WeaponContent").transform;
            _weaponButtons = new List<WeaponButton>();
        }

        private void Start()
        {
            // Each button's click is routed to SelectWeapon, so clicking a button only selects it;
            // buying or equipping needs ClickSelectedWeapon.
            foreach (var weapon in InventoryManager.GetWeapons())
            {
                var go = Instantiate(weaponButtonPrefab, _weaponContent);
                go.SetWeaponType(weapon.GetWeaponType());
                go.SetWeaponImage(weapon.GetWeaponSprite());
                go.SetLocked(!weapon.IsUnlocked());
                go.OnClick += SelectWeapon;
                _weaponButtons.Add(go);
            }
            UpdateButtonsSelected();
        }

        /// <summary>
        /// On the first enable this runs before Start, so the button list is still empty. In that
        /// case WeaponButton.SetWeaponType marks the equipped button itself and Start the selected
        /// one.
        /// </summary>
        private void OnEnable()
        {
            SelectWeapon(PersistentDataManager.GetEquippedWeapon());
            UpdateButtonsEquipped(PersistentDataManager.GetEquippedWeapon());
            _weaponStatusController.SetEquippedWeapon(PersistentDataManager.GetEquippedWeapon());
        }

        /// <summary>
        /// Preview, buttons and status all read the same looked-up weapon, so the three views agree
        /// on the selection.
        /// </summary>
        private void SelectWeapon(InventoryManager.WeaponType weaponType)
        {
            _selectedWeapon = InventoryManager.GetWeapon(weaponType);
            _weaponPreviewController.SetSelectedWeapon(_selectedWeapon);
            UpdateButtonsSelected();
            _weaponStatusController.SetSelectedWeapon(_selectedWeapon);
        }

        private void UpdateButtonsSelected()
        {
            foreach (var weaponButton in _weaponButtons)
            {
                // Matched by weapon type, so buttons of the selected type are marked and every
                // other button is reset.
                if (weaponButton.GetWeaponType().Equals(_selectedWeapon.GetWeaponType()))
                {
                    weaponButton.SetSelected(true);
                }
                else
                {
                    weaponButton.SetSelected(false);
                }
            }
        }
        
        private void UpdateButtonsEquipped(InventoryManager.WeaponType type)
        {
            foreach (var weaponButton in _weaponButtons)
            {
                if (weaponButton.GetWeaponType().Equals(type))
                {
                    weaponButton.SetEquipped(true);
                }
                else
                {
                    weaponButton.SetEquipped(false);
                }
            }
        }

        public void ClickUpgradeWeapon()
        {
            // A missing or locked selection cannot be upgraded, and the status panel is refreshed
            // only when TryUpgradeWeapon reports success.
            if(_selectedWeapon == null || !_selectedWeapon.IsUnlocked()) return;
            if (InventoryManager.TryUpgradeWeapon(_selectedWeapon.GetWeaponType()))
            {
                _weaponStatusController.UpdateSelectedWeapon();
            }
        }

        /// <summary>
        /// One button does both jobs: for a locked weapon it tries to buy it, and for an unlocked
        /// one it equips it. A failed purchase raises OnWeaponCannotAfford and changes nothing
        /// else.
        /// </summary>
        public void ClickSelectedWeapon()
        {
            if (_selectedWeapon != null)
            {
                if (!_selectedWeapon.IsUnlocked())
                {
                    if (InventoryManager.TryUnlockWeapon(_selectedWeapon.GetWeaponType()))
                    {
                        OnWeaponUnlocked?.Invoke(_selectedWeapon.GetWeaponType());
                        // Clears only the lock overlay; equipping the new weapon takes a second
                        // click.
                        _weaponButtons.Find(button => button.GetWeaponType().Equals(_selectedWeapon.GetWeaponType())).SetLocked(false);
                    }
                    else
                    {
                        OnWeaponCannotAfford?.Invoke(_selectedWeapon.GetWeaponType());
                    }
                }
                else
                {
                    OnWeaponEquipped?.Invoke(_selectedWeapon.GetWeaponType());
                    UpdateButtonsEquipped(_selectedWeapon.GetWeaponType());
                    _weaponStatusController.SetEquippedWeapon(_selectedWeapon.GetWeaponType());
                }
                // Runs after either branch, so the status panel shows the new locked or equipped
                // state.
                _weaponStatusController.SetSelectedWeapon(_selectedWeapon);
            }
        }
    }
}
