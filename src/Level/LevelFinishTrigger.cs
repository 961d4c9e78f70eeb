using System;
using Player;
using UnityEngine;

namespace Level
{
    /// <summary>
    /// Raises OnPlayerEnter when a collider carrying a PlayerController enters its trigger; any
    /// other collider is ignored.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class LevelFinishTrigger : MonoBehaviour
    {
        public event Action OnPlayerEnter;

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<PlayerController>())
            {
                OnPlayerEnter?.Invoke();
            }
        }
    }
}
