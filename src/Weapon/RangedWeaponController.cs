/*
 * Fires pooled ballistic projectiles, using stats chosen by the weapon's upgrade level. Awake
 * builds a pool of 20 projectiles. OnEnable resolves the effective cooldown, damage and range from
 * InventoryManager and primes the cooldown timer, and Update advances that timer. Shoot checks the
 * timer, spends one cooldown, emits one or five projectiles depending on firingMode, then flashes
 * the muzzle and plays a sound with a randomised factor. The getters return the resolved values,
 * which WeaponStatusController also reads from the prefab.
 */
using System;
using Game;
using Player;
using UnityEngine;
using Utils;

namespace Weapon
{
    public class RangedWeaponController : MonoBehaviour
    {
        public enum FiringMode
        {
            Straight,
            Spread,
            Random
        }

        public FiringMode firingMode = FiringMode.Straight;
        public float cooldown = .5f;
        public float damage = 1;
        public float range = 10;
        public float lvl3Cooldown = .5f;
        public float lvl3Damage = 1;
        public float lvl3Range = 10;

        [SerializeField] private PlayerBallisticProjectile _playerBallisticProjectilePrefab;
        public InventoryManager.WeaponType weaponType;
        /// <summary>
        /// Base projectile speed; Sniper shots outside Spread mode use twice this value.
        /// </summary>
        private float _projectileSpeed = 10;

        private float _usedCooldown;
        private float _usedDamage;
        private float _usedRange;
        [SerializeField] private Transform _muzzle;
        [SerializeField] private MuzzleFlashParticleSystem _muzzleFlash;

        private DynamicGameObjectPool _bulletPool;

        /// <summary>
        /// Seconds built up toward the next shot; firing is allowed once this reaches
        /// _usedCooldown.
        /// </summary>
        private float _acc = 0;

        private void Awake()
        {
            _bulletPool = new DynamicGameObjectPool(20, _playerBallisticProjectilePrefab.gameObject);
        }

        private void OnEnable()
        {
            RecalculateAndSetUpgradeDamageNumbers();
            // Starting the timer at a full cooldown lets the first shot after enabling fire at
            // once.
            _acc = _usedCooldown;
        }

        private void Update()
        {
            // Stops adding just past one cooldown, so idle time never banks extra shots.
            if (_acc <= _usedCooldown)
                _acc += Time.deltaTime;
        }

        /// <summary>
        /// Level 1 takes the base values, level 3 the lvl3 values, and level 2 their midpoint; for
        /// example, cooldown 0.5 and lvl3Cooldown 0.3 give 0.4. Any other level leaves the previous
        /// values in place. The resulting cooldown is also passed to the first
        /// PlayerAnimatorController found in the scene.
        /// </summary>
        public void RecalculateAndSetUpgradeDamageNumbers()
        {
            var level = InventoryManager.GetWeapon(weaponType).GetUpgradeLevel();
            if (level.Equals(1))
            {
                _usedCooldown = cooldown;
                _usedDamage = damage;
                _usedRange = range;
            }
            else if (level.Equals(2))
            {
                _usedCooldown = (cooldown + lvl3Cooldown) / 2;
                _usedDamage = (damage + lvl3Damage) / 2;
                _usedRange = (range + lvl3Range) / 2;
            }
            else if (level.Equals(3))
            {
                _usedCooldown = lvl3Cooldown;
                _usedDamage = lvl3Damage;
                _usedRange = lvl3Range;
            }

            var playerAnimatorController = FindObjectOfType<PlayerAnimatorController>();
            if (playerAnimatorController)
                playerAnimatorController.SetShootAnimationRateOfFire(_usedCooldown);
        }

        public Vector3 GetMuzzlePosition()
        {
            return _muzzle.transform.position;
        }

        public float GetDamage()
        {
            return _usedDamage;
        }

        public float GetRateOfFire()
        {
            return _usedCooldown;
        }

        public float GetRange()
        {
            return _usedRange;
        }

        public void Shoot()
        {
            // Projectile directions below are built from Vector3.forward, not from this transform.
            transform.forward = Vector3.forward;
            if (!IsShootable())
                return;

            // Spends one cooldown and keeps the overshoot; for example, cooldown 0.5 and _acc 0.53
            // leave 0.03. If more than one cooldown would still remain, the timer resets to 0.
            _acc -= _usedCooldown;
            if (_acc > _usedCooldown)
                _acc = 0;

            // The cooldown has already been spent when this check runs, so a missing prefab still
            // uses up the shot.
            if (!_playerBallisticProjectilePrefab)
            {
                Debug.LogError("Trying to RangedWeapon:ShootBallistic without ballistic projectile assigned");
                return;
            }

            switch (firingMode)
            {
                // The five projectiles split the damage equally, so a volley's total matches one
                // straight shot.
                case FiringMode.Spread:
                {
                    PlayerBallisticProjectile[] projectiles =
                    {
                        _bulletPool.GetGameObject().GetComponent<PlayerBallisticProjectile>(),
                        _bulletPool.GetGameObject().GetComponent<PlayerBallisticProjectile>(),
                        _bulletPool.GetGameObject().GetComponent<PlayerBallisticProjectile>(),
                        _bulletPool.GetGameObject().GetComponent<PlayerBallisticProjectile>(),
                        _bulletPool.GetGameObject().GetComponent<PlayerBallisticProjectile>()
                    };

                    for (var i = 0; i < projectiles.Length; i++)
                    {
                        var projectile = projectiles[i];
                        var direction = Vector3.forward;
                        // i = 0 gives (-0.2, 0, 1), i = 2 gives straight forward, and i = 4 gives
                        // (0.2, 0, 1); the vectors are not normalized here.
                        direction += Vector3.left * 0.1f * (2 - i); // Start from left to right in horizontal direction                  

                        // Falls back to the weapon's own position when no muzzle is assigned.
                        projectile.SetStartPosition(_muzzle ? _muzzle.position : transform.position);
                        projectile.SetDamage(_usedDamage / projectiles.Length);
                        projectile.SetSpeed(_projectileSpeed);
                        projectile.SetRange(_usedRange);
                        projectile.SetDirection(direction);
                    }

                    break;
                }
                // Both Straight and Random take this single-projectile path.
                default:
                {
                    var projectile = _bulletPool.GetGameObject().GetComponent<PlayerBallisticProjectile>();
                    var direction = Vector3.forward;
                    projectile.SetStartPosition(_muzzle ? _muzzle.position : transform.position);
                    projectile.SetDamage(_usedDamage);
                    projectile.SetSpeed(weaponType.Equals(InventoryManager.WeaponType.Sniper)
                        ? _projectileSpeed * 2
                        : _projectileSpeed);
                    projectile.SetRange(_usedRange);
                    projectile.SetDirection(direction);
                    break;
                }
            }

            if (_muzzleFlash)
                _muzzleFlash.Flash();

            // A random base in [0.75, 1] is scaled by a per-weapon factor; for example, 0.8 for an
            // Uzi gives 16. Every weapon type plays through AudioManager.PlayPistol. An unlisted
            // type throws after its projectile has already been fired.
            var soundFactor = UnityEngine.Random.Range(0.75f, 1f);
            switch (weaponType)
            {
                case InventoryManager.WeaponType.Pistol:
                    soundFactor *= 3;
                    break;
                case InventoryManager.WeaponType.Uzi:
                    soundFactor *= 20;
                    break;
                case InventoryManager.WeaponType.Shotgun:
                    soundFactor *= 1;
                    break;
                case InventoryManager.WeaponType.MachineGun:
                    soundFactor *= 7;
                    break;
                case InventoryManager.WeaponType.Sniper:
                    soundFactor *= 5;
                    break;
                case InventoryManager.WeaponType.Minigun:
                    soundFactor *= 30;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            AudioManager.PlayPistol(soundFactor);
        }

        public bool IsShootable()
        {
            return _acc >= _usedCooldown;
        }
    }
}
