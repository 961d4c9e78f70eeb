/*
 * Kills the player when it collides with this object; other collisions are ignored.
 */
using Level;
using Player;
using UnityEngine;

public class TrapMechanic : MonoBehaviour
{
    private void OnCollisionEnter(Collision other)
    {
        var player = other.transform.GetComponent<PlayerController>();

        if (player)
        {
            player.Kill();
        }
    }
}
