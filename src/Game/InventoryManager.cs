/*
 * Builds the store's weapon list from prefab entries set in the inspector, giving each weapon type
 * a fixed price. Unlocks, upgrades and equips read from and write to PersistentDataManager.
 * Unlocks and upgrades deduct currency and then report the balance through OnCurrencyChanged.
 * Equip requests arrive as StoreMenuController events, and the choice is stored and rebroadcast
 * through OnEquipWeapon. The weapon array is static and filled in Awake, so the static lookups
 * rely on Awake having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Canvas;
using UnityEngine;

namespace Game
{
    public class InventoryManager : MonoBehaviour
    {
        public enum WeaponType
        {
            Pistol,
            Uzi,
            Shotgun,
            MachineGun,
            Sniper,
            Minigun
        }

        [Serializable]
        public class WeaponPrefab
        {
            public WeaponType weaponType;
            public GameObject weaponPrefab;
            public Sprite weaponButtonSprite;
        }

        /// <summary>
        /// A store entry. It combines a fixed price and visuals with the unlock state and upgrade
        /// level loaded from saved data when it is built.
        /// </summary>
        public class Weapon
        {
            private readonly GameObject _prefab;
            private readonly WeaponType _type;
            private readonly int _cost;
            private readonly Sprite _weaponSprite;
            private bool _unlocked;
            private int _upgradeLevel;
            
            internal Weapon(WeaponType type, int cost, GameObject prefab, Sprite weaponSprite, int level = 0)
            {
                _type = type;
                _cost = cost;
                // The pistol counts as unlocked whatever the saved data says.
                _unlocked = type == WeaponType.Pistol || PersistentDataManager.IsWeaponUnlocked(type);
                _prefab = prefab;
                _weaponSprite = weaponSprite;
                
                // A weapon with no saved level starts at 1. A positive level argument replaces the
                // saved value.
                _upgradeLevel = PersistentDataManager.GetWeaponUpgradeLevel(type);
                if (level > 0)
                    _upgradeLevel = level;
            }

            public GameObject GetPrefab()
            {
                return _prefab;
            }

            public bool IsUnlocked()
            {
                return _unlocked;
            }

            public int GetCost()
            {
                return _cost;
            }

            public int GetUpgradeCost()
            {
                if (_upgradeLevel >= 3)
                    return 0;
                // The price grows with the current level. Example: a 1200 pistol costs 3600 to go
                // from level 1 to 2 and 7200 to go from 2 to 3. At level 3 the price is 0.
                return _cost * _upgradeLevel * 3;
            }

            public WeaponType GetWeaponType()
            {
                return _type;
            }

            public Sprite GetWeaponSprite()
            {
                return _weaponSprite;
            }

            public int GetUpgradeLevel()
            {
                return _upgradeLevel;
            }

            internal void Unlock()
            {
                _unlocked = true;
                PersistentDataManager.SetWeaponUnlocked(_type);
            }

            /// <summary>
            /// Stops at level 3. The new level goes only into the in-memory data and reaches
            /// PlayerPrefs on the next SavePersistentData call.
            /// </summary>
            internal void Upgrade()
            {
                if (_upgradeLevel >= 3)
                    return;
                
                _upgradeLevel++;
                PersistentDataManager.SetWeaponUpgradeLevel(_type, _upgradeLevel);
            }
        }

        public static event Action<int, int> OnCurrencyChanged;
        public static event Action<WeaponType> OnEquipWeapon;
        
        public StoreMenuController storeMenuController;
        private static Weapon[] _weapons;
        public List<WeaponPrefab> weaponPrefabs;

        private void Awake()
        {
            // One slot per prefab entry, in inspector order. If a type is listed twice, it
            // produces two weapons, and GetWeapon returns the first.
            _weapons = new Weapon[weaponPrefabs.Count];
            for (int i = 0; i < _weapons.Length; i++)
            {
                switch (weaponPrefabs[i].weaponType)
                {
                    case WeaponType.Pistol:
                        _weapons[i] = new Weapon(WeaponType.Pistol, 1200,
                            weaponPrefabs[i].weaponPrefab, weaponPrefabs[i].weaponButtonSprite);
                        break;
                    case WeaponType.Shotgun:
                        _weapons[i] = new Weapon(WeaponType.Shotgun, 4000,
                            weaponPrefabs[i].weaponPrefab, weaponPrefabs[i].weaponButtonSprite);
                        break;
                    case WeaponType.Uzi:
                        _weapons[i] = new Weapon(WeaponType.Uzi, 2800,
                            weaponPrefabs[i].weaponPrefab, weaponPrefabs[i].weaponButtonSprite);
                        break;
                    case WeaponType.MachineGun:
                        _weapons[i] = new Weapon(WeaponType.MachineGun, 6000,
                            weaponPrefabs[i].weaponPrefab, weaponPrefabs[i].weaponButtonSprite);
                        break;
                    case WeaponType.Sniper:
                        _weapons[i] = new Weapon(WeaponType.Sniper, 4500,
                            weaponPrefabs[i].weaponPrefab, weaponPrefabs[i].weaponButtonSprite);
                        break;
                    case WeaponType.Minigun:
                        _weapons[i] = new Weapon(WeaponType.Minigun, 99000,
                            weaponPrefabs[i].weaponPrefab, weaponPrefabs[i].weaponButtonSprite, 3);
                        break;
                }
            }
        }

        private void OnEnable()
        {
            storeMenuController.OnWeaponCannotAfford += CannotAffordWeapon;
            storeMenuController.OnWeaponUnlocked += WeaponUnlocked;
            storeMenuController.OnWeaponEquipped += WeaponEquipped;
        }

        private void OnDisable()
        {
            storeMenuController.OnWeaponCannotAfford -= CannotAffordWeapon;
            storeMenuController.OnWeaponUnlocked -= WeaponUnlocked;
            storeMenuController.OnWeaponEquipped -= WeaponEquipped;
        }

        public static Weapon GetWeapon(WeaponType weaponType)
        {
            // Returns the first weapon of that type. If no entry has that type, indexing the empty
            // array throws IndexOutOfRangeException.
            return _weapons.Where(w => w.GetWeaponType().Equals(weaponType)).ToArray()[0];
        }

        public static Weapon[] GetWeapons()
        {
            return _weapons;
        }
        
        public static bool TryUnlockWeapon(WeaponType weaponType)
        {
            var w = GetWeapon(weaponType);

            // A weapon that is already unlocked reports success without charging.
            if (w.IsUnlocked())
                return true;

            var cost = w.GetCost();
            var currency = PersistentDataManager.GetCurrency();

            if (cost > currency)
                return false;

            PersistentDataManager.SetCurrency(currency - cost);
            // Unlock writes to disk immediately, so the currency is lowered first and saved with it.
            w.Unlock();
            
            // Adding zero just raises OnCurrencyChanged, with old and new both set to the balance
            // after the deduction. Example: 5000 minus an Uzi's 2800 reports (2200, 2200).
            AddCurrency(0);
            
            return true;
        }
        
        public static bool TryUpgradeWeapon(WeaponType weaponType)
        {
            var w = GetWeapon(weaponType);

            // Locked or fully upgraded weapons are refused before any currency is read.
            if (!w.IsUnlocked() || w.GetUpgradeLevel() >= 3)
                return false;

            var cost = w.GetUpgradeCost();
            var currency = PersistentDataManager.GetCurrency();

            if (cost > currency)
                return false;

            w.Upgrade();
            
            // Example: 4000 currency and a level-1 pistol costing 3600 leave 400 currency and
            // level 2.
            PersistentDataManager.SetCurrency(currency - cost);
            AddCurrency(0);
            
            return true;
        }

        public static int GetCurrency()
        {
            return PersistentDataManager.GetCurrency();
        }

        /// <summary>
        /// Negative amounts subtract, with no lower limit. The new balance stays in memory until
        /// the next SavePersistentData.
        /// </summary>
        public static void AddCurrency(int amount)
        {
            var oldAmount = PersistentDataManager.GetCurrency();
            var newAmount = oldAmount + amount;
            PersistentDataManager.SetCurrency(newAmount);
            OnCurrencyChanged?.Invoke(oldAmount, newAmount);
        }
        
        private void CannotAffordWeapon(WeaponType weaponType)
        {
        }

        private void WeaponUnlocked(WeaponType weaponType)
        {
        }

        private void WeaponEquipped(WeaponType weaponType)
        {
            // Stored in memory only. It is written to disk at the next state-change save.
            PersistentDataManager.SetEquippedWeapon(weaponType);
            OnEquipWeapon?.Invoke(weaponType);
        }
    }
}
