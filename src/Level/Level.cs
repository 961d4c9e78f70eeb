/*
 * Re-raises the player entering its assigned finish trigger as its own
 * OnPlayerEnterLevelFinishTrigger event. With no trigger assigned, nothing is subscribed.
 */
using System;
using Game;
using UnityEngine;

namespace Level
{
    public class Level : MonoBehaviour
    {
        public event Action OnPlayerEnterLevelFinishTrigger;

        public LevelFinishTrigger levelFinishTrigger;

        private void OnEnable()
        {
            if (levelFinishTrigger)
                levelFinishTrigger.OnPlayerEnter += PlayerEnterLevelFinishTrigger;
        }

        private void PlayerEnterLevelFinishTrigger()
        {
            OnPlayerEnterLevelFinishTrigger?.Invoke();
        }
    }
}
