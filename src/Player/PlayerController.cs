/*
 * Moves the player's rigidbody forward by accumulated move requests and eases it sideways toward a
 * lane target clamped to ±3. It also handles death, with effects and an optional blood decal.
 * MovePlayer adds forward displacement that the next FixedUpdate uses up, and MoveLeft and
 * MoveRight shift the sideways target. Kill raises OnDeath, plays effects and deactivates the
 * player. Initialize must run before play, because it copies the speed from GameManager and resets
 * the dead and invincible flags.
 */
using System;
using Game;
using UnityEngine;

namespace Player
{
    public class PlayerController : MonoBehaviour
    {
        public GameObject deathDecalPrefab;
        private float _speed;
        private Rigidbody _rb;
    
        private bool _dead;
        private bool _invincible;

        public event Action OnDeath;
        public event Action OnMoved;
        public event Action OnFireWeapon;

        private GameObject _deathDecalInstance;

        private RigidbodyConstraints _startConstraints;

        private Vector3 _nextFrameRelativeMovement;

        private float _horizontalMovement;

        private float _currentSpeed;
        
        private bool _bloodEnabled = true;

        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            _startConstraints = _rb.constraints;
        }

        private void OnEnable()
        {
            // A stored setting above 0.5 counts as on. Changes are tracked only while the player
            // is enabled.
            _bloodEnabled = PersistentDataManager.GetSetting("BloodEnabled") > 0.5f;
            SettingsController.OnBloodEnabledChanged += BloodEnabledChanged;
        }
        private void OnDisable()
        {
            SettingsController.OnBloodEnabledChanged -= BloodEnabledChanged;
        }

        private void BloodEnabledChanged(bool value)
        {
            _bloodEnabled = value;
        }

        private void FixedUpdate()
        {
            // The lane easing below moves from the same target, since a second MovePosition in
            // one step replaces the first.
            var pos = _rb.position + _nextFrameRelativeMovement;
            // Moves only when movement is pending, then clears it so it isn't applied twice.
            if (!_nextFrameRelativeMovement.Equals(Vector3.zero))
            {
                _rb.MovePosition(pos);
                _nextFrameRelativeMovement = Vector3.zero;
            }

            // Lerp covers a share of the gap each step: with a 0.02 step the factor is 0.2, so
            // from x 0 toward 3 the first step lands at 0.6.
            if (!Mathf.Approximately(_rb.transform.position.x, _horizontalMovement))
            {
                pos.x = Mathf.Lerp(pos.x, _horizontalMovement, Time.deltaTime * 10.0f);
                _rb.MovePosition(pos);
            }

        }

        public void MovePlayer(Vector3 direction)
        {
            if (_dead)
            {
                return;
            }

            // Calls add up until FixedUpdate uses them. Forward at speed 10 with a 0.02 step adds
            // 0.2.
            _nextFrameRelativeMovement = _nextFrameRelativeMovement + direction * Time.deltaTime * _speed;
            // Not reset when movement stops; PlayerAnimatorController uses its own timeout to show
            // a stop.
            _currentSpeed = direction.magnitude * _speed;

            if (OnMoved != null)
            {
                OnMoved();
            }
        }

        public float GetCurrentSpeed()
        {
            return _currentSpeed;
        }

        public bool IsDead()
        {
            return _dead;
        }

        public void SetInvincible()
        {
            _invincible = true;
        }

        public void Kill()
        {
            // Once set, invincibility lasts until Initialize, so the player can't die after
            // finishing.
            if (_dead || _invincible)
            {
                return;
            }

            _dead = true;

            // Raised with _dead already true and before the player is deactivated.
            if (OnDeath != null)
            {
                OnDeath();
            }

            var position = transform.position;
            ParticleManager.PlayDeathExplosion(position + Vector3.up, 1.0f);
            AudioManager.PlayBlood2(1.0f);
            ProjectDecal(position);

            // Deactivating also runs OnDisable, which unsubscribes from the blood setting.
            gameObject.SetActive(false);
        }

        private void ProjectDecal(Vector3 position)
        {
            if (deathDecalPrefab && _bloodEnabled)
            {
                var deathDecalRotation = deathDecalPrefab.transform.rotation.eulerAngles;
                // Keeps the prefab's tilt and picks a random whole-degree yaw from 0 to 359.
                deathDecalRotation.y = UnityEngine.Random.Range(0, 360);
                // Lifted 0.05 units above the death spot.
                _deathDecalInstance = Instantiate(deathDecalPrefab, position + Vector3.up * 0.05f, Quaternion.Euler(deathDecalRotation));
                GameObjectAnimator.GetInstance().StartScaleGameObjectIn(_deathDecalInstance, UnityEngine.Random.Range(2.3f, 2.6f), 10.0f);
            }
        }

        public void FireWeapon()
        {
            if (OnFireWeapon != null)
            {
                OnFireWeapon();
            }
        }

        public void MoveLeft()
        {
            // The target moves 5 units per second and stops at -3; MoveRight mirrors this up to
            // +3.
            _horizontalMovement -= Time.deltaTime * 5.0f;
            _horizontalMovement = _horizontalMovement < -3.0f ? -3.0f : _horizontalMovement;
        }

        public void MoveRight()
        {
            _horizontalMovement += Time.deltaTime * 5.0f;
            _horizontalMovement = _horizontalMovement > 3.0f ? 3.0f : _horizontalMovement;
        }

        public void Initialize()
        {
            _speed = GameManager.GameSpeed;
            _dead = false;
            _invincible = false;
            // Restores the constraints captured in Awake and clears any motion left from before.
            _rb.constraints = _startConstraints;
            _rb.velocity = Vector3.zero;
            _rb.angularVelocity = Vector3.zero;
            _horizontalMovement = 0.0f;
            // A decal from the previous death is removed on restart.
            if (_deathDecalInstance)
            {
                Destroy(_deathDecalInstance);
            }
        }
    }
}
