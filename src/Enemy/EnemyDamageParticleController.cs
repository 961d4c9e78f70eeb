/*
 * Plays particle and blood sounds for an enemy's hits and death by listening to its
 * EnemyController events.
 */
using UnityEngine;

namespace Enemy
{
    [RequireComponent(typeof(EnemyController))]
    public class EnemyDamageParticleController : MonoBehaviour
    {
        private EnemyController _enemyController;
        private Transform _playerTransform;

        private void Awake()
        {
            _enemyController = GetComponent<EnemyController>();

            var playerController = Player.PlayerManager.GetPlayerControllerInstance();
            _playerTransform = playerController.transform;
        }

        private void OnEnable()
        {
            _enemyController.OnDamage += EnemyDamaged;
            _enemyController.OnDeath += EnemyKilled;
        }

        private void OnDisable()
        {
            _enemyController.OnDamage -= EnemyDamaged;
            _enemyController.OnDeath -= EnemyKilled;
        }

        private void EnemyDamaged(Vector3 position, float amount)
        {
            // Skipped once the enemy is dead. Because OnDeath fires before OnDamage, the killing
            // hit plays only the death effects.
            if (!_enemyController.IsDead())
            {
                // The burst strength is ten times the damage, so a hit of 1 gives 10.
                ParticleManager.PlaySmallBurstDirectional(position, amount * 10f);
                AudioManager.PlayBlood1(0.5f);
            }
        }

        private void EnemyKilled(Vector3 position)
        {
            // The explosion plays one unit above the death point, sized by the enemy's x scale.
            ParticleManager.PlayDeathExplosion(position + Vector3.up, transform.localScale.x);
            AudioManager.PlayBlood1(0.5f);
            AudioManager.PlayBlood2(0.8f);
        }
    }
}
