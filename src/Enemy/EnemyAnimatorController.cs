/*
 * Feeds the enemy's speed to the Animator's walking-speed parameter and can snap the animator back
 * to its "NULL" state.
 */
using UnityEngine;

namespace Enemy
{
    public class EnemyAnimatorController : MonoBehaviour
    {
        private static readonly int WalkingSpeed = Animator.StringToHash("WalkingSpeed");

        private Animator _animator;
        private EnemyController _enemy;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _enemy = GetComponent<EnemyController>();
        }

        public void ResetAnimations()
        {
            // The cross-fade has zero duration, and the zero-time updates make the animator
            // evaluate at once, so the state applies before the caller deactivates the object.
            _animator.CrossFade("NULL", 0, 0);
            _animator.Update(0);
            _animator.Update(0);
            _animator.Update(0);
            _animator.Update(0);
        }

        private void OnEnable()
        {
            // Restores the walking speed on each enable, undoing the 0 set by the exploding enemy
            // before its fuse.
            SetWalkingSpeed(_enemy.GetSpeed());
        }

        public void SetWalkingSpeed(float walkingSpeed)
        {
            _animator.SetFloat(WalkingSpeed, walkingSpeed);
        }
    }
}
