/*
 * Shows a 3D preview and the name of the selected weapon. Awake caches the
 * "WeaponPreviewContainer" child. SetSelectedWeapon destroys the current preview, instantiates the
 * model listed for the weapon's type under that container, and writes the type name into the
 * "WeaponName" text.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class WeaponPreviewController : MonoBehaviour
{
    [Serializable]
    public class WeaponPreview
    {
        public InventoryManager.WeaponType weaponType;
        public GameObject weaponPreviewModel;
    }

    public List<WeaponPreview> weaponPreviewModels;

    private GameObject _currentWeaponPreviewInstance;
    private Transform _weaponPreviewModelContainer;

    private void Awake()
    {
        _weaponPreviewModelContainer = transform.Find("WeaponPreviewContainer");
    }

    public void SetSelectedWeapon(InventoryManager.Weapon weapon)
    {
        if (_currentWeaponPreviewInstance)
            Destroy(_currentWeaponPreviewInstance);

        // List.Find returns null when no entry matches, so each selectable weapon type needs an
        // entry in weaponPreviewModels.
        _currentWeaponPreviewInstance = Instantiate(
            weaponPreviewModels.Find(p => p.weaponType.Equals(weapon.GetWeaponType())).weaponPreviewModel,
            _weaponPreviewModelContainer);

        var weaponNamePanel = transform.Find("WeaponName");
        var text = weaponNamePanel.GetComponent<TMPro.TextMeshProUGUI>();
        text.text = weapon.GetWeaponType().ToString();
    }
}
