/*
 * Drives a basic enemy that waits until the player comes within 16 units along z, then walks
 * steadily toward negative z. On its EnemyController's damage and death events it leaves blood
 * decals, but only while the blood setting is on. Awake reads the player instance from
 * PlayerManager, so the player must exist before this enemy wakes.
 */
using Enemy;
using Game;
using Player;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Enemy
{
    [RequireComponent(typeof(EnemyController))]
    public class DefaultEnemyBehaviour : MonoBehaviour
    {
        private float _pullDistance = 16f;

        private EnemyController _enemyController;

        private Transform _target;
        private bool _pulled;

        public GameObject deathDecalPrefab;
        public GameObject damageDecalPrefab;

        private bool _bloodEnabled = true;

        private void Awake()
        {
            _enemyController = GetComponent<EnemyController>();
            var playerController = PlayerManager.GetPlayerControllerInstance();
            _target = playerController.transform;
        }

        private void OnEnable()
        {
            // The stored setting counts as on above 0.5. It is reread on each enable, and the
            // change event keeps it current while the enemy is active.
            _bloodEnabled = PersistentDataManager.GetSetting("BloodEnabled") > 0.5f;
            _enemyController.OnDeath += ProjectDeathDecal;
            _enemyController.OnDamage += ProjectDamageDecal;
            SettingsController.OnBloodEnabledChanged += BloodEnabledChanged;
        }

        private void OnDisable()
        {
            _enemyController.OnDeath -= ProjectDeathDecal;
            _enemyController.OnDamage -= ProjectDamageDecal;
            SettingsController.OnBloodEnabledChanged -= BloodEnabledChanged;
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
                // The decal is raised 0.05 above the death point and given a random yaw. It is
                // parented to the enemy's parent so it stays after the enemy is deactivated, then
                // scaled in to a random 1.3 to 1.6.
                var go = Instantiate(deathDecalPrefab, position + Vector3.up * 0.05f,
                    Quaternion.Euler(bloodRotation));
                go.transform.SetParent(transform.parent);
                GameObjectAnimator.GetInstance()
                    .StartScaleGameObjectIn(go, Random.Range(1.3f, 1.6f), 10f);
            }
        }

        private void ProjectDamageDecal(Vector3 position, float amount)
        {
            if (damageDecalPrefab && _bloodEnabled)
            {
                var bloodRotation = damageDecalPrefab.transform.rotation.eulerAngles;
                bloodRotation.y = Random.Range(0, 360);

                var pos = position;
                // The damage decal sits at a fixed height of -0.08 at half scale, with no
                // scale-in.
                pos.y = -0.08f;
                var go = Instantiate(damageDecalPrefab, pos, Quaternion.Euler(bloodRotation));
                go.transform.SetParent(transform.parent);
                go.transform.localScale *= 0.5f;
            }
        }

        private void FixedUpdate()
        {
            if (_enemyController.IsDead())
            {
                return;
            }

            var position = _target.position;

            if (!_pulled)
            {
                // Only the z gap counts: an enemy at z 30 with the player at z 15 has a gap of 15,
                // under 16, so it is pulled. Once pulled it stays pulled until it is disabled.
                if (transform.position.z - position.z < _pullDistance)
                {
                    _pulled = true;
                }
            }
            else if (_pulled)
            {
                // The enemy moves straight along negative z and never steers toward the player's
                // x.
                var direction = Vector3.back;
                _enemyController.Move(direction);
            }
        }
    }
}
