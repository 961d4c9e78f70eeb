/*
 * One store button for a weapon type: it shows the weapon image and cost, raises OnClick with its
 * type, and redraws itself from its equipped and locked flags. Selection swaps the background
 * sprite and nudges the image, and the equipped flag sets the tint.
 */
using System;
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Canvas
{
    [RequireComponent(typeof(Button))]
    public class WeaponButton : MonoBehaviour
    {
        public Sprite normalSprite;
        public Sprite selectedSprite;
        
        private InventoryManager.WeaponType _weaponType;
        private Button _button;
        private Image _image;
        private Image _gunImage;
        /// <summary>
        /// Resting image position captured by SetWeaponImage; SetSelected offsets from it.
        /// </summary>
        private Vector3 _gunImagePosition;
        private Transform _weaponLockedPanel;
        private TextMeshProUGUI _costText;
        private bool _equipped;
        private bool _selected;
        private bool _locked;
        public event Action<InventoryManager.WeaponType> OnClick;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _image = GetComponent<Image>();
            _gunImage = transform.Find("Image").GetComponent<Image>();
            _weaponLockedPanel = transform.Find("WeaponLockedPanel");
            _costText = _weaponLockedPanel.Find("CostText").GetComponent<TextMeshProUGUI>();
        }

        public void SetWeaponType(InventoryManager.WeaponType weaponType)
        {
            _weaponType = weaponType;
            SetEquipped(PersistentDataManager.GetEquippedWeapon().Equals(_weaponType));
            // A cost of 500 shows as "$500"; the text sits inside the locked panel, so it is
            // visible only while the weapon is locked.
            _costText.text = "$" + InventoryManager.GetWeapon(weaponType).GetCost();
        }

        public void SetWeaponImage(Sprite sprite)
        {
            _gunImage.sprite = sprite;
            var rect = _gunImage.rectTransform;
            // Must run before any SetSelected call, since the selected offset is applied to this
            // stored position.
            _gunImagePosition = rect.localPosition;
            rect.localPosition = _gunImagePosition;
        }

        public InventoryManager.WeaponType GetWeaponType()
        {
            return _weaponType;
        }
        
        public void Click()
        {
            OnClick?.Invoke(_weaponType);
        }

        public void SetEquipped(bool value)
        {
            _equipped = value;
            UpdateButton();
        }
        
        public void SetSelected(bool value)
        {
            _image.sprite = value ? selectedSprite: normalSprite;
            // Selected moves the image 3 units down and 3 right, for example from (0, 0, 0) to (3,
            // -3, 0); unselected puts it back at the stored position.
            var position = value ? _gunImagePosition + Vector3.down * 3f + Vector3.right * 3f : _gunImagePosition;
            _gunImage.rectTransform.localPosition = position;
            UpdateButton();
        }

        public void SetLocked(bool value)
        {
            _locked = value;
            UpdateButton();
        }

        private void UpdateButton()
        {
            // Equipped buttons are tinted yellow and all others green, regardless of their locked
            // or selected state.
            _button.targetGraphic.color = _equipped ? Color.yellow : Color.green;
            _weaponLockedPanel.gameObject.SetActive(_locked);
        }
    }
}
