/*
 * Runs an enemy projectile that the rigidbody moves in a straight line each physics step. Once it
 * is farther than _range from its start, it shrinks and disables itself. On any collision it
 * vanishes, stops colliding and disables itself after half a second. Hitting a PlayerController
 * also kills the player. OnEnable calls Initialize to reset scale, collider, trail, flags and
 * velocity, so a disabled projectile can be enabled again and reused.
 */
using System.Collections;
using Game;
using UnityEngine;
using UnityEngine.Serialization;

namespace Player
{
    [RequireComponent(typeof(Collider), typeof(Rigidbody))]
    public class EnemyBallisticProjectile : MonoBehaviour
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
            // A solid collider on a non-kinematic body is what makes OnCollisionEnter fire. With
            // gravity off, the projectile flies level.
            GetComponent<Collider>().isTrigger = false;
            _rb = GetComponent<Rigidbody>();
            _rb.isKinematic = false;
            _rb.useGravity = false;
            _startPosition = transform.position;
            // Scale is captured once here; Initialize restores it and FadeOut shrinks from it.
            _startScale = transform.localScale;
            _collider = GetComponent<Collider>();
        }
        
        private void FixedUpdate()
        {
            // After a hit, movement stops and the projectile stays where it struck.
            if (_collided)
            {
                return;
            }

            // Starts one FadeOut once beyond range, which disables the object.
            if (!_fading && (transform.position - _startPosition).magnitude > _range)
            {
                _fading = true;
                StartCoroutine(FadeOut());
            }

            // Inside FixedUpdate, Time.deltaTime gives the physics step: speed 10 with a 0.02 step
            // moves 0.2 units. _direction isn't normalized here, so its length also scales the
            // speed.
            _rb.MovePosition(_rb.position + _direction * _speed * Time.deltaTime);
        }

        private void OnEnable()
        {
            Initialize();
        }

        /// <summary>
        /// Sets both values, so range is measured from the new point.
        /// </summary>
        public void SetStartPosition(Vector3 position)
        {
            _startPosition = position;
            transform.position = position;
        }

        public void SetDamage(float damage)
        {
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
            _direction = direction;
        }
        
        private IEnumerator FadeOut()
        {
            // About ten frames from full size down to 0.1 before disabling; a hit takes over.
            for (var t = 1.0f; t > 0.0f; t -= 0.1f)
            {
                if (_collided) yield break;
                transform.localScale = _startScale * t;
                yield return null;
            }
            gameObject.SetActive(false);
        }

        private IEnumerator BulletCollide()
        {
            // Setting _collided first halts FixedUpdate and makes a running FadeOut exit.
            _collided = true;
            transform.localScale = Vector3.zero;
            _collider.enabled = false;
            _collideParticleSystem.Emit(20);
            _trailParticleSystem.gameObject.SetActive(false);

            float t = 0.0f;
            // Waits until at least 0.5 seconds of frame time have passed before disabling the
            // object.
            while (t < 0.5f)
            {
                t += Time.deltaTime;
                yield return null;
            }

            gameObject.SetActive(false);
        }
        
        private IEnumerator BulletCollidePlayer()
        {
            _collided = true;
            transform.localScale = Vector3.zero;
            _collider.enabled = false;
            _trailParticleSystem.gameObject.SetActive(false);
            
            // Hitting the player emits no burst. PlayerController.Kill does nothing when the
            // player is already dead or invincible.
            PlayerManager.GetPlayerControllerInstance().Kill();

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
            // Checks the hit object's transform for a PlayerController; any other collision takes
            // the plain impact path.
            if (other.transform.GetComponent<PlayerController>())
            {
                StartCoroutine(BulletCollidePlayer());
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
            // Only linear velocity is cleared here.
            _rb.velocity = Vector3.zero;
        }
    }
}
