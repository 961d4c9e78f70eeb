/*
 * Turns PlayerController events into Animator parameters. Each fire event sets Attacking true for
 * the next Update, and the walking speed parameter shows the player's current speed only while a
 * move event came within the last 0.1 seconds of physics time.
 */
using UnityEngine;

namespace Player
{
    [RequireComponent(typeof(PlayerController), typeof(Animator))]
    public class PlayerAnimatorController : MonoBehaviour
    {
        private Animator _animator;
        private PlayerController _player;

        private float _walkingAcc;
        private float _walkingTimeout = 0.1f;

        private bool _attacking;
        
        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _player = GetComponent<PlayerController>();
        }

        private void Start()
        {
            // Starting at the timeout keeps the walking speed at 0 until the first move event.
            _walkingAcc = _walkingTimeout;
        }

        private void OnEnable()
        {
            _player.OnMoved += ResetWalkingAcc;
            _player.OnFireWeapon += StartAttacking;
        }

        private void OnDisable()
        {
            _player.OnMoved -= ResetWalkingAcc;
            _player.OnFireWeapon -= StartAttacking;
        }

        private void StartAttacking()
        {
            _attacking = true;
        }

        private void Update()
        {
            if (!_attacking)
            {
                _animator.SetBool("Attacking", false);
            }

            if (_attacking)
            {
                _animator.SetBool("Attacking", true);
            }
            
            // Cleared every frame, so Attacking is true only in frames that had a fire event since
            // the last Update.
            _attacking = false;
        }

        private void FixedUpdate()
        {
            _walkingAcc += Time.fixedDeltaTime;
            
            HandleAnimations();
        }

        private void ResetWalkingAcc()
        {
            _walkingAcc = 0.0f;
        }


        private void HandleAnimations()
        {
            // If the last move came 0.05 seconds ago, the current speed is sent; at 0.12 seconds,
            // 0 is sent.
            _animator.SetFloat("WalkingSpeed", _walkingAcc < _walkingTimeout ? _player.GetCurrentSpeed() : 0);
        }

        public void SetShootAnimationRateOfFire(float rateOfFire)
        {
            // Attack speed is the inverse of twice the rate: a rate of 0.25 gives 1 / 0.5 = 2.
            _animator.SetFloat("AttackSpeed", 1.0f / (rateOfFire*2));
        }
    }
}
