/*
 * Holds all saved progress in one in-memory object, loaded from a single PlayerPrefs JSON string
 * the first time the class is used, or built from defaults when no such key exists. Getters and
 * setters work on that object. SavePersistentData writes it back with JsonUtility, and of the
 * setters, only SetWeaponUnlocked calls it. Other changes reach disk when something else saves,
 * such as GameManager on state transitions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public static class PersistentDataManager
    {
        [Serializable]
        private class PersistentData
        {
            public int currency;
            public List<InventoryManager.WeaponType> unlockedWeapons;
            public InventoryManager.WeaponType equippedWeapon;
            public List<Setting> settings;
            public List<WeaponUpgradeLevel> weaponUpgradeLevels;
            public int unlockedLevels;

            /// <summary>
            /// Defaults for a new player: no currency, only implicit weapons, pistol equipped. All
            /// three settings are 1.0, which ParticleManager reads as blood on because it tests
            /// above 0.5.
            /// </summary>
            public PersistentData()
            {
                currency = 0;
                unlockedLevels = 0;
                unlockedWeapons = new List<InventoryManager.WeaponType>();
                equippedWeapon = InventoryManager.WeaponType.Pistol;
                settings = new List<Setting>()
                {
                    new Setting("MusicVolume", 1.0f),
                    new Setting("SoundVolume", 1.0f),
                    new Setting("BloodEnabled", 1.0f)
                };
                weaponUpgradeLevels = new List<WeaponUpgradeLevel>();
            }

            [Serializable]
            public class Setting
            {
                public string name;
                public float value;

                public Setting(string name, float value)
                {
                    this.name = name;
                    this.value = value;
                }
            }
            
            [Serializable]
            public class WeaponUpgradeLevel
            {
                public InventoryManager.WeaponType type;
                public int level;

                public WeaponUpgradeLevel(InventoryManager.WeaponType type, int level)
                {
                    this.type = type;
                    this.level = level;
                }
            }
        }

        private static PersistentData Data;

        /// <summary>
        /// Runs once, before the first member access, so every caller sees the same loaded Data.
        /// </summary>
        static PersistentDataManager()
        {
            if (PlayerPrefs.HasKey("PersistentData"))
            {
                var json = PlayerPrefs.GetString("PersistentData");
                // The raw JSON is also written to the Unity log.
                Data = JsonUtility.FromJson<PersistentData>(json);
                Debug.Log(json);
            }
            else
                Data = new PersistentData();
        }

        public static int GetCurrency()
        {
            return Data.currency;
        }

        public static void SetCurrency(int value)
        {
            Data.currency = value;
        }

        public static bool IsWeaponUnlocked(InventoryManager.WeaponType type)
        {
            return Data.unlockedWeapons.Contains(type);
        }

        public static void SetWeaponUnlocked(InventoryManager.WeaponType type)
        {
            // Duplicate unlocks are ignored. A new unlock is saved to disk at once.
            if (!IsWeaponUnlocked(type))
            {
                Data.unlockedWeapons.Add(type);
                SavePersistentData();
            }
        }

        public static void SetLevelUnlocked(int level)
        {
            Data.unlockedLevels = level;
        }

        public static int GetUnlockedLevels()
        {
            return Data.unlockedLevels;
        }

        public static void SetWeaponUpgradeLevel(InventoryManager.WeaponType type, int level)
        {
            // Stored for any weapon, the pistol included; callers refuse upgrades of locked ones.
            var upgradeLevel = Data.weaponUpgradeLevels.Find(w => w.type.Equals(type));
            // Updates the existing entry in place, or adds one the first time a type is set, so
            // each type has at most one entry.
            if (upgradeLevel == null)
            {
                Data.weaponUpgradeLevels.Add(new PersistentData.WeaponUpgradeLevel(type, level));
            }
            else
            {
                upgradeLevel.level = level;
            }
        }
        
        public static int GetWeaponUpgradeLevel(InventoryManager.WeaponType type)
        {
            var upgradeLevel = Data.weaponUpgradeLevels.Find(w => w.type.Equals(type));
            // A type with no entry reports level 1, the level every weapon starts at.
            return upgradeLevel == null ? 1 : upgradeLevel.level;
        }

        public static InventoryManager.WeaponType GetEquippedWeapon()
        {
            return Data.equippedWeapon;
        }

        public static void SetEquippedWeapon(InventoryManager.WeaponType type)
        {
            Data.equippedWeapon = type;
        }

        public static void SavePersistentData()
        {
            var json = JsonUtility.ToJson(Data);
            PlayerPrefs.SetString("PersistentData", json);
            // PlayerPrefs.Save forces the write to disk instead of waiting for application quit.
            PlayerPrefs.Save();
        }

        public static void DeletePersistentData()
        {
            // Clears every PlayerPrefs key and the data loaded in memory, so the next save writes
            // fresh defaults.
            PlayerPrefs.DeleteAll();
            Data = new PersistentData();
        }

        public static void SetSetting(string setting, float value)
        {
            // Only names present in the list can be set. List.Find returns null for an unknown
            // name, and the next line then throws NullReferenceException.
            var set = Data.settings.Find(s => s.name.Equals(setting));
            set.value = value;
        }

        public static float GetSetting(string setting)
        {
            // Same rule as SetSetting: an unknown name throws instead of returning a default.
            var set = Data.settings.Find(s => s.name.Equals(setting));
            return set.value;
        }
    }
}
