/*
 * A pickup tagged with a PowerupType that destroys its own object when a collider carrying a
 * PlayerController hits it.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PowerupPickup : MonoBehaviour
{
    public enum PowerupType
    {
        Speed,
        FireSpeed,
        FirePower
    }

    public PowerupType Type;

    private void OnCollisionEnter(Collision other)
    {
        var player = other.collider.GetComponent<Player.PlayerController>();
        if (player)
        {
            Destroy(gameObject);
        }
    }
}
