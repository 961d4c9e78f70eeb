/*
 * Drives a stationary turret enemy. Once the player comes within 16 units along z, the turret
 * turns toward the player and fires a pooled bullet every 2 s. It holds fire while the player is
 * more than one unit past it in z. Damage and death events leave blood decals when the blood
 * setting is on.
 */
using Player;
using UnityEngine;
using Utils;

namespace Enemy
{
    [RequireComponent(typeof(EnemyController))]
    public class TurretEnemyBehaviour : MonoBehaviour
    {
        private float _pullDistance = 16f;
        private float _cooldown = 2f;

        private DynamicGameObjectPool _bulletPool;
        private EnemyController _enemyController;
        private Transform _target;
        private bool _pulled;
        private float _acc;

        public Transform muzzle;
        public GameObject bulletPrefab;

        public GameObject deathDecalPrefab;
        public GameObject damageDecalPrefab;

        private bool _bloodEnabled = true;

        private void Awake()
        {
            _enemyController = GetComponent<EnemyController>();
            var playerController = PlayerManager.GetPlayerControllerInstance();
            _target = playerController.transform;

            // Bullets come from a DynamicGameObjectPool created with 3 and the bullet prefab.
            _bulletPool = new DynamicGameObjectPool(3, bulletPrefab);
        }

        private void OnEnable()
        {
            _bloodEnabled = Game.PersistentDataManager.GetSetting("BloodEnabled") > 0.5f;
            _enemyController.OnDeath += ProjectDeathDecal;
            _enemyController.OnDamage += ProjectDamageDecal;
            SettingsController.OnBloodEnabledChanged += BloodEnabledChanged;
        }

        private void OnDisable()
        {
            _enemyController.OnDeath -= ProjectDeathDecal;
            _enemyController.OnDamage -= ProjectDamageDecal;
            SettingsController.OnBloodEnabledChanged -= BloodEnabledChanged;
            // Cleared so a reused, re-enabled turret waits for the player again.
            _pulled = false;
        }

        private void BloodEnabledChanged(bool value)
        {
            _bloodEnabled = value;
        }

        private void ProjectDeathDecal(Vector3 position)
        {
            if (deathDecalPrefab && _bloodEnabled)
            {
                var bloodRotation = deathDecalPrefab.transform.rotation.eulerAngles;
                bloodRotation.y = Random.Range(0, 360);
                var go = Instantiate(deathDecalPrefab, position + Vector3.up * 0.05f,
                    Quaternion.Euler(bloodRotation));
                go.transform.SetParent(transform.parent);
                // The death decal scales in to a random 2.3 to 2.6, larger than the default
                // enemy's.
                Game.GameObjectAnimator.GetInstance()
                    .StartScaleGameObjectIn(go, Random.Range(2.3f, 2.6f), 10f);
            }
        }

        private void ProjectDamageDecal(Vector3 position, float amount)
        {
            if (damageDecalPrefab && _bloodEnabled)
            {
                var bloodRotation = damageDecalPrefab.transform.rotation.eulerAngles;
                bloodRotation.y = Random.Range(0, 360);

                var pos = position;
                pos.y = -0.08f;
                var go = Instantiate(damageDecalPrefab, pos, Quaternion.Euler(bloodRotation));
                go.transform.SetParent(transform.parent);
                go.transform.localScale *= 0.5f;
            }
        }

        private void Update()
        {
            // A dead turret neither turns nor fires.
            if (_enemyController.IsDead()) return;

            var playerPos = _target.position;
            var enemyPos = transform.position;

            if (!_pulled)
            {
                if (enemyPos.z - playerPos.z < _pullDistance)
                {
                    _pulled = true;
                }
            }
            else if (_pulled)
            {
                // Once the player is more than one unit past the turret along z, the cooldown
                // stops counting and the turret stops turning.
                if (playerPos.z > enemyPos.z + 1f)
                {
                    return;
                }

                _acc += Time.deltaTime;
                // Each frame the forward vector moves a deltaTime fraction toward the player
                // offset, so the turret turns gradually rather than snapping.
                transform.forward = Vector3.Lerp(transform.forward, playerPos - enemyPos, Time.deltaTime);
                if (_acc > _cooldown)
                {
                    var bullet = _bulletPool.GetGameObject().GetComponent<EnemyBallisticProjectile>();
                    // Bullets start at the muzzle when one is assigned, otherwise at the turret's
                    // own position.
                    bullet.SetStartPosition(muzzle ? muzzle.position : transform.position);
                    bullet.SetDamage(1f);
                    bullet.SetSpeed(3);
                    bullet.SetRange(20);
                    // The bullet faces straight at the player, while the direction it is given is
                    // the turret's current, still-turning forward.
                    bullet.transform.forward = playerPos - enemyPos;
                    bullet.transform.SetParent(transform.parent);
                    bullet.SetDirection(transform.forward);
                    // Subtracting the cooldown keeps the overshoot: at 2.03 the turret fires and
                    // 0.03 carries over.
                    _acc -= _cooldown;
                }
            }
        }
    }
}
