/*
 * Holds an enemy's health and movement and reports hits and death through events that the enemy's
 * other components subscribe to. A hit from a player projectile costs health, pushes the enemy
 * away from where the shot started, and may kill it. A kill made while the player is alive also
 * pays currency after a short delay. Start and OnEnable both reset the enemy, so a pooled enemy
 * comes back whole when it is re-enabled.
 */
using System;
using Player;
using UnityEngine;

namespace Enemy
{
    [RequireComponent(typeof(Rigidbody), typeof(Collider))]
    public class EnemyController : MonoBehaviour
    {
        public float speed = 1.0f;
        public float health = 1.5f;

        private float _originalHealth;

        private Rigidbody _rb;
        private Collider _col;

        public int scoreOnKill = 10;

        private bool _dead;
        private Vector3 _deathPosition;

        public event Action<Vector3, float> OnDamage;
        public event Action<Vector3> OnDeath;
        public static event Action OnEnemyKilled;

        private EnemyAnimatorController _enemyAnimatorController;

        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            _col = GetComponent<Collider>();
            _originalHealth = health;
            _enemyAnimatorController = GetComponent<EnemyAnimatorController>();
        }

        private void Start()
        {
            Initialize();
        }

        private void OnEnable()
        {
            Initialize();
        }

        private void Update()
        {
        }

        public void Damage(Vector3 position, float value)
        {
            health -= value;

            // Health at or below 0.01 counts as dead. _dead makes OnDeath fire only once per life,
            // while OnDamage fires on every hit, including the killing hit and any later ones.
            if (health <= 0.01f && !_dead)
            {
                _dead = true;

                if (!PlayerManager.GetPlayerControllerInstance().IsDead())
                {
                    // The position is saved because the body can be pushed before the delayed
                    // payout runs 0.1 s later.
                    _deathPosition = transform.position;
                    OnEnemyKilled?.Invoke();
                    Invoke(nameof(DropCurrency), 0.1f);
                }

                OnDeath?.Invoke(transform.position);
            }

            // OnDamage is raised after OnDeath, so listeners already see IsDead as true on the
            // killing hit.
            OnDamage?.Invoke(position, value);
        }

        private void DropCurrency()
        {
            int combo = Game.GameManager.GetCombo();
            // The reward is scoreOnKill times the combo: 10 at combo 3 gives 30, with a drop pitch
            // of 0.8 + 0.03 = 0.83.
            int incoming = scoreOnKill * combo;
            
            
            Game.InventoryManager.AddCurrency(incoming);
            AudioManager.PlayCurrencyDrop(0.8f + combo * 0.01f);
            
            Utils.PointPopTextManager.PopText(_deathPosition + Vector3.back + Vector3.up, incoming);
        }

        public void Move(Vector3 direction)
        {
            // This is called from FixedUpdate, where Time.deltaTime is the fixed step, so a speed
            // of 1 moves one unit per second.
            _rb.MovePosition(transform.position + direction * Time.deltaTime * speed);
        }

        private void Initialize()
        {
            _rb.velocity = Vector3.zero;
            _col.enabled = true;
            _dead = false;
            health = _originalHealth;
        }

        public bool IsDead()
        {
            // This reads health rather than _dead, so it is true from the killing hit onward.
            return health <= 0.01f;
        }

        public float GetSpeed()
        {
            return speed;
        }

        private void OnCollisionEnter(Collision other)
        {
            if (other.collider.GetComponent<PlayerController>())
            {
                other.collider.GetComponent<PlayerController>().Kill();
            }

            if (other.transform.GetComponent<PlayerBallisticProjectile>())
            {
                var ballistic = other.transform.GetComponent<PlayerBallisticProjectile>();
                // Damage lands at the first contact point. The impulse points away from the
                // projectile's start position, scaled by its damage, speed and mass.
                Damage(other.contacts[0].point, ballistic.GetDamage());

                _rb.AddForce(
                    (transform.position - ballistic.GetStartPosition()).normalized * ballistic.GetDamage() *
                    ballistic.GetSpeed() * ballistic.GetMass(), ForceMode.Impulse);
            }
        }
    }
}
