/*
 * Runs a player projectile with the same movement, range fade and timed self-disable as the enemy
 * version, with a few differences. SetDamage grows the projectile and its trail, and SetDirection
 * turns the model to face its flight. Hitting an EnemyController emits no burst, and this class
 * applies no damage itself: _damage is only exposed through GetDamage. Because OnEnable calls
 * Initialize, which restores the unscaled size, SetDamage must be called after the object is
 * enabled or its scaling is lost, although the trail size still applies.
 */
using System.Collections;
using Enemy;
using Game;
using UnityEngine;
using UnityEngine.Serialization;

namespace Player
{
    [RequireComponent(typeof(Collider), typeof(Rigidbody))]
    public class PlayerBallisticProjectile : MonoBehaviour
    {
        private float _damage = 10f;
        private float _speed = 10f;
        private float _range = 10f;
        private Vector3 _direction = Vector3.forward;

        private Rigidbody _rb;
        private Vector3 _startPosition;
        private Vector3 _startScale;
        private Collider _collider;

        [SerializeField] private ParticleSystem _collideParticleSystem;
        [SerializeField] private ParticleSystem _trailParticleSystem;

        private bool _collided;
        private bool _fading;
        
        private void Awake()
        {
            GetComponent<Collider>().isTrigger = false;
            _rb = GetComponent<Rigidbody>();
            _rb.isKinematic = false;
            _rb.useGravity = false;
            _startPosition = transform.position;
            _startScale = transform.localScale;
            _collider = GetComponent<Collider>();
        }
        
        private void FixedUpdate()
        {
            if (_collided)
            {
                return;
            }

            // Only the first time beyond range starts a fade; _fading stops repeats on later
            // steps.
            if (!_fading && (transform.position - _startPosition).magnitude > _range)
            {
                _fading = true;
                StartCoroutine(FadeOut());
            }

            // Inside FixedUpdate, Time.deltaTime is the physics step: speed 10 with a 0.02 step
            // moves 0.2 units.
            _rb.MovePosition(_rb.position + _direction * _speed * Time.deltaTime);
        }

        private void OnEnable()
        {
            Initialize();
        }

        public void SetStartPosition(Vector3 position)
        {
            _startPosition = position;
            transform.position = position;
        }

        public void SetDamage(float damage)
        {
            // Scale multiplies by damage each call; Initialize resets the unscaled start scale and
            // FadeOut shrinks from the scaled one.
            transform.localScale *= damage;
            var trailMain = _trailParticleSystem.main;
            // The trail size is damage over 10, so the default damage of 10 gives 1.0 and a damage
            // of 20 gives 2.0.
            trailMain.startSizeMultiplier = damage / 10f;
            _damage = damage;
        }

        public float GetDamage()
        {
            return _damage;
        }

        public void SetSpeed(float speed)
        {
            _speed = speed;
        }

        public float GetSpeed()
        {
            return _speed;
        }

        public void SetRange(float range)
        {
            _range = range;
        }

        public void SetDirection(Vector3 direction)
        {
            // Turns the model to face its direction of travel as well as setting the direction it
            // moves.
            transform.forward = direction;
            _direction = direction;
        }

        
        private IEnumerator FadeOut()
        {
            // Reads the current scale, so a projectile enlarged by damage shrinks from its
            // enlarged size.
            var scale = transform.localScale;
            for (var t = 1.0f; t > 0.0f; t -= 0.1f)
            {
                if (_collided) yield break;
                transform.localScale = scale * t;
                yield return null;
            }
            gameObject.SetActive(false);
        }

        private IEnumerator BulletCollide()
        {
            _collided = true;
            transform.localScale = Vector3.zero;
            _collider.enabled = false;
            // A burst of 20 particles plays only for hits that aren't enemies.
            _collideParticleSystem.Emit(20);
            _trailParticleSystem.gameObject.SetActive(false);

            float t = 0.0f;
            while (t < 0.5f)
            {
                t += Time.deltaTime;
                yield return null;
            }

            gameObject.SetActive(false);
        }
        
        private IEnumerator BulletCollideEnemy()
        {
            // _collided stops movement and makes any running FadeOut exit.
            _collided = true;
            transform.localScale = Vector3.zero;
            _collider.enabled = false;
            _trailParticleSystem.gameObject.SetActive(false);

            // Waits until at least 0.5 seconds of frame time have passed before disabling the
            // object.
            float t = 0.0f;
            while (t < 0.5f)
            {
                t += Time.deltaTime;
                yield return null;
            }

            gameObject.SetActive(false);
        } 

        private void OnCollisionEnter(Collision other)
        {
            // An enemy hit takes the quieter path with no burst; anything else takes the plain
            // impact path.
            if (other.transform.GetComponent<EnemyController>())
            {
                StartCoroutine(BulletCollideEnemy());
            }
            else
            {
                StartCoroutine(BulletCollide());
            }
            
        }

        public Vector3 GetStartPosition()
        {
            return _startPosition;
        }
        
        public float GetMass()
        {
            return _rb.mass;
        }

        private void Initialize()
        {
            transform.localScale = _startScale;
            _collider.enabled = true;
            _trailParticleSystem.gameObject.SetActive(true);
            _collided = false;
            _fading = false;
            // Only linear velocity is cleared; the scale set at 795 undoes any damage scaling.
            _rb.velocity = Vector3.zero;
        }
    }
}
