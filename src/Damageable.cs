/*
 * Gives an object 6 health that player projectiles wear down, deactivating it once health reaches
 * zero or less.
 */
using Player;
using UnityEngine;

public class Damageable : MonoBehaviour
{
    private float _originalHealth;
    private float _health = 6f;

    private void Awake()
    {
        // Awake runs before the first OnEnable, so the starting value is captured before
        // Initialize first restores it; every re-enable restores full health.
        _originalHealth = _health;
    }

    private void Initialize()
    {
        _health = _originalHealth;
    }

    private void OnEnable()
    {
        Initialize();
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.transform.GetComponent<PlayerBallisticProjectile>())
        {
            var projectile = other.transform.GetComponent<PlayerBallisticProjectile>();
            Damage(projectile.GetDamage());
        }
    }

    private void Damage(float value)
    {
        _health -= value;
        if (_health <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
