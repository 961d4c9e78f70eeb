/*
 * Fills a weapon shop panel for the selected weapon: the equip button state, a lock overlay with
 * the cost, the upgrade cost and level, and three stat bars. Awake finds every child widget by
 * name and sets init, and SetSelectedWeapon does nothing until then. SetEquippedWeapon only
 * records the type, so it must be called before SetSelectedWeapon for the equip button to show it.
 * UpdateWeaponStats reads stats from the prefab's RangedWeaponController and maps them to bar
 * widths and colours.
 */
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponStatusController : MonoBehaviour
{
    // PanelScripts
    private Button _weaponSelectButton;
    private Image _weaponSelectImage;
    private Transform _weaponLockedPanel;
    private TextMeshProUGUI _weaponLockedText;
    private Button _weaponUpgradeButton;
    private TextMeshProUGUI _weaponUpgradeCost;
    private TextMeshProUGUI _weaponUpgradeLevel;

    private InventoryManager.Weapon _selectedWeapon;
    /// <summary>
    /// Holds the enum's zero value until SetEquippedWeapon is called.
    /// </summary>
    private InventoryManager.WeaponType _equippedWeapon;

    public Sprite normalButtonImage;
    public Sprite pressedButtonImage;

    // Animated variables
    private const float MaxWidth = 205;
    /// <summary>
    /// MaxDamage and MaxRange are the stat values that fill a bar to MaxWidth.
    /// </summary>
    private const float MaxDamage = 5;
    private const float MaxSpeed = .1f;
    private const float MaxRange = 10;

    private RectTransform _damageImage;
    private RectTransform _speedImage;
    private RectTransform _rangeImage;

    /// <summary>
    /// Guards against SetSelectedWeapon calls that arrive before Awake has found the widgets.
    /// </summary>
    private bool init = false;

    private void Awake()
    {
        _weaponSelectButton = transform.Find("WeaponSelectButton").GetComponent<Button>();
        _weaponSelectImage = _weaponSelectButton.GetComponent<Image>();
        _weaponLockedPanel = transform.Find("WeaponLockedPanel");
        _weaponLockedText = _weaponLockedPanel.Find("CostText").GetComponent<TextMeshProUGUI>();
        _damageImage = transform.Find("DamageStatusEntry").Find("Image").Find("DamageImage")
            .GetComponent<RectTransform>();
        _speedImage = transform.Find("SpeedStatusEntry").Find("Image").Find("SpeedImage")
            .GetComponent<RectTransform>();
        _rangeImage = transform.Find("RangeStatusEntry").Find("Image").Find("RangeImage")
            .GetComponent<RectTransform>();
        _weaponUpgradeButton = transform.Find("WeaponUpgradeButton").GetComponent<Button>();
        _weaponUpgradeCost = transform.Find("WeaponUpgradeCost").GetComponent<TextMeshProUGUI>();
        _weaponUpgradeLevel = transform.Find("WeaponLevel").GetComponent<TextMeshProUGUI>();

        init = true;
    }

    public void SetSelectedWeapon(InventoryManager.Weapon weapon)
    {
        if (!init)
            return;

        _selectedWeapon = weapon;
        var isUnlocked = weapon.IsUnlocked();
        var isEquipped = _equippedWeapon.Equals(weapon.GetWeaponType());
        var buttonState = isEquipped ? "Equipped" : "Equip";
        _weaponSelectButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = buttonState;
        _weaponSelectImage.sprite = isEquipped ? pressedButtonImage : normalButtonImage;
        _weaponSelectButton.targetGraphic.color = isEquipped ? Color.yellow : Color.green;

        if (isUnlocked)
        {
            _weaponLockedPanel.gameObject.SetActive(false);
        }
        else
        {
            _weaponLockedText.text = "$" + weapon.GetCost();
            _weaponLockedPanel.gameObject.SetActive(true);
        }

        UpdateWeaponStats();
    }

    /// <summary>
    /// Refreshes only the stats and upgrade widgets, and needs a weapon to have been selected
    /// first.
    /// </summary>
    public void UpdateSelectedWeapon()
    {
        UpdateWeaponStats();
    }

    private void UpdateWeaponStats()
    {
        // Works on the prefab's component, not a spawned instance, so the stats come from the
        // weapon's current upgrade level. This call also updates the scene's
        // PlayerAnimatorController shoot rate.
        var weaponScriptAttachedToPrefab = _selectedWeapon.GetPrefab().GetComponent<Weapon.RangedWeaponController>();
        weaponScriptAttachedToPrefab.RecalculateAndSetUpgradeDamageNumbers();

        // For example, damage 2.5 gives 2.5 / 5 * 205 = 102.5, half the bar.
        var damage = weaponScriptAttachedToPrefab.GetDamage() / MaxDamage * MaxWidth;
        // The speed bar is inverted from the cooldown: 0.1 s gives (2.1 - 0.1) / 2 = 100% of the
        // width, 0.5 s gives 80%, and 2.1 s or more gives zero or a negative width.
        var speed = (2.1f - weaponScriptAttachedToPrefab.GetRateOfFire()) / 2 * MaxWidth;
        var range = weaponScriptAttachedToPrefab.GetRange() / MaxRange * MaxWidth;

        var upgradeCost = _selectedWeapon.GetUpgradeCost();

        // A cost of zero or less hides both the upgrade button and its price.
        if (upgradeCost <= 0)
        {
            _weaponUpgradeCost.gameObject.SetActive(false);
            _weaponUpgradeButton.gameObject.SetActive(false);
        }
        else
        {
            _weaponUpgradeCost.gameObject.SetActive(true);
            _weaponUpgradeButton.gameObject.SetActive(true);
            _weaponUpgradeCost.text = "$" + upgradeCost;
        }

        _weaponUpgradeLevel.text = "Lv. " + _selectedWeapon.GetUpgradeLevel();

        _damageImage.sizeDelta = new Vector2(damage, _damageImage.rect.height);
        _speedImage.sizeDelta = new Vector2(speed, _speedImage.rect.height);
        _rangeImage.sizeDelta = new Vector2(range, _rangeImage.rect.height);

        // Colours run from red for an empty bar to green for a full one; Color.Lerp clamps, so
        // bars past MaxWidth stay green.
        _damageImage.GetComponent<Image>().color =
            Color.Lerp(Color.red, Color.green, damage / MaxWidth);
        _speedImage.GetComponent<Image>().color =
            Color.Lerp(Color.red, Color.green, speed / MaxWidth);
        _rangeImage.GetComponent<Image>().color =
            Color.Lerp(Color.red, Color.green, range / MaxWidth);
    }

    public void SetEquippedWeapon(InventoryManager.WeaponType weaponType)
    {
        _equippedWeapon = weaponType;
    }
}
