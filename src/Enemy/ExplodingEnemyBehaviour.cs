/*
 * Drives an enemy that, once pulled, walks along negative z until the player is within 2 units. It
 * then stops, blinks, and explodes after a 0.5 s fuse. The same Explode also runs when the enemy
 * is killed, through OnDeath. An explosion kills the player within 1.5 units and deals 50 damage
 * to other enemies within 2.5 units, which can kill them and set off their own explosions. A fuse
 * explosion bypasses EnemyController.Damage, so it pays no currency and raises no kill event.
 */
using Player;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Enemy
{
    [RequireComponent(typeof(EnemyController))]
    public class ExplodingEnemyBehaviour : MonoBehaviour
    {
        private float _pullDistance = 16f;
        private float _fuseLength = 0.5f;

        private EnemyController _enemyController;
        private EnemyAnimatorController _enemyAnimator;
        private EnemyMeshController _enemyMesh;
        /// <summary>
        /// One buffer per exploding enemy, so a blast that sets off another keeps its own list; the
        /// blast sees at most 16 colliders.
        /// </summary>
        private Collider[] _colliderBuffer;

        private Transform _target;
        private bool _pulled;
        private float _explodeAcc;

        public GameObject explosionDecalPrefab;
        public GameObject damageDecalPrefab;

        private bool _bloodEnabled = true;

        private void Awake()
        {
            _enemyController = GetComponent<EnemyController>();
            _enemyAnimator = GetComponent<EnemyAnimatorController>();
            _enemyMesh = GetComponent<EnemyMeshController>();
            var playerController = PlayerManager.GetPlayerControllerInstance();
            _target = playerController.transform;
            _colliderBuffer ??= new Collider[16];
        }

        private void OnEnable()
        {
            // While _explodeAcc equals _fuseLength the fuse is idle; ReadyToExplode sets it to 0
            // to start the count.
            _explodeAcc = _fuseLength;
            _bloodEnabled = Game.PersistentDataManager.GetSetting("BloodEnabled") > 0.5f;
            _enemyController.OnDeath += Explode;
            _enemyController.OnDamage += ProjectDamageDecal;
            SettingsController.OnBloodEnabledChanged += BloodEnabledChanged;
        }

        private void OnDisable()
        {
            _enemyController.OnDeath -= Explode;
            _enemyController.OnDamage -= ProjectDamageDecal;
            SettingsController.OnBloodEnabledChanged -= BloodEnabledChanged;
            // Cleared so a reused, re-enabled enemy waits for the player again.
            _pulled = false;
        }

        private void BloodEnabledChanged(bool value)
        {
            _bloodEnabled = value;
        }

        private void Explode(Vector3 pos)
        {
            AudioManager.PlayExplosion(Random.Range(0.8f, 1.1f));
            ParticleManager.PlayBasicExplosion(pos + Vector3.up);

            // This distance is measured in full 3D from this enemy to the player.
            if ((transform.position - _target.position).magnitude < 1.5f)
            {
                PlayerManager.GetPlayerControllerInstance().Kill();
            }

            // At most 16 colliders are gathered; more than that within the radius are not hit.
            var count = Physics.OverlapSphereNonAlloc(transform.position, 2.5f, _colliderBuffer);
            for (var i = 0; i < count; i++)
            {
                var enemyController = _colliderBuffer[i].GetComponent<EnemyController>();
                // This enemy is skipped so it does not damage itself, and colliders without an
                // EnemyController are skipped.
                if (enemyController && enemyController != _enemyController)
                {
                    enemyController.Damage(enemyController.transform.position, 50f);
                }
            }

            // The explosion decal does not depend on the blood setting.
            if (explosionDecalPrefab)
            {
                var rotation = explosionDecalPrefab.transform.rotation.eulerAngles;
                rotation.y = Random.Range(0, 360);
                var go = Instantiate(explosionDecalPrefab, pos + Vector3.up * 0.05f,
                    Quaternion.Euler(rotation));
                go.transform.SetParent(transform.parent);
                go.transform.localScale *= Random.Range(2.3f, 2.5f);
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

        private void ReadyToExplode()
        {
            // After this, the fuse branch in FixedUpdate runs first every step, so this is not
            // called again during the fuse.
            _explodeAcc = 0f;
            _enemyAnimator.SetWalkingSpeed(0f);
            _enemyMesh.StartFlashWhite();
        }

        private void FixedUpdate()
        {
            if (_enemyController.IsDead())
            {
                return;
            }

            var position = _target.position;
            var difference = position - transform.position;

            // The fuse counts in fixed steps: at a 0.02 s step, 25 steps reach 0.5. The enemy then
            // explodes where it stands, the fuse returns to idle, and the object is deactivated.
            if (_explodeAcc < _fuseLength)
            {
                _explodeAcc += Time.fixedDeltaTime;

                if (_explodeAcc >= _fuseLength)
                {
                    Explode(transform.position);
                    _explodeAcc = _fuseLength;
                    gameObject.SetActive(false);
                }
            }
            else if (!_pulled)
            {
                // Pulling, like in the default enemy, uses only the z gap against 16.
                if (transform.position.z - position.z < _pullDistance)
                {
                    _pulled = true;
                }
            }
            else if (_pulled)
            {
                var direction = Vector3.back;

                // The trigger distance of 2 uses the full 3D offset, so a player well off to the
                // side in x does not start the fuse.
                if (difference.magnitude < 2f)
                {
                    ReadyToExplode();
                }
                else
                {
                    _enemyController.Move(direction);
                }
            }
        }
    }
}
