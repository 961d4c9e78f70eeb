/*
 * Creates and destroys the level's spawner in response to GameManager events. OnGameLevelChanged
 * picks the spawner prefab, and InitLevel destroys any old spawner and instantiates the chosen
 * one. Death and finish stop the spawner, while the menu states destroy it and stop audio. While a
 * level plays, Update advances a static 0–1 progress value from the spawner's lengthInSeconds. The
 * spawner's finish is passed on as OnLevelFinish.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Level
{
    public class LevelManager : MonoBehaviour
    {
        [Serializable]
        public class GameLevelSpawnerPrefabs
        {
            public GameManager.GameLevel level;
            public RepeatableLevelSpawner levelSpawnerPrefab;
        }

        public List<GameLevelSpawnerPrefabs> gameLevelSpawnerPrefabs;

        private RepeatableLevelSpawner _levelSpawnerPrefab;
        private RepeatableLevelSpawner _levelSpawnerInstance;
        private bool _playingLevel;
        private static float _progress;

        public static event Action OnLevelFinish;

        private void OnEnable()
        {
            GameManager.OnGameStateChanged += GameStateUpdated;
            GameManager.OnGameLevelChanged += GameLevelUpdated;
        }

        private void OnDisable()
        {
            GameManager.OnGameStateChanged -= GameStateUpdated;
            GameManager.OnGameLevelChanged -= GameLevelUpdated;
        }

        private void GameStateUpdated(GameManager.GameState state)
        {
            switch (state)
            {
                case GameManager.GameState.MainMenu:
                case GameManager.GameState.LevelSelect:
                    Dispose();
                    AudioManager.StopPlay();
                    break;
                case GameManager.GameState.InitLevel:
                    // Dispose first so that Initialize's null check passes and a fresh spawner is
                    // created on every level start or retry.
                    Dispose();
                    Initialize();
                    break;
                case GameManager.GameState.PlayLevel:
                    break;
                case GameManager.GameState.DeadLevel:
                    AudioManager.PitchedStopPlay();
                    _levelSpawnerInstance.Stop();
                    break;
                case GameManager.GameState.FinishLevel:
                    _levelSpawnerInstance.Stop();
                    break;
            }
        }

        private void Update()
        {
            if (!_playingLevel)
                return;

            // Example: with lengthInSeconds 60 at 60 fps, each frame adds about 1/3600. The value
            // can pass 1 by one step and is clamped back to 1 on the next frame.
            if (_progress < 1.0f)
                _progress += Time.deltaTime / _levelSpawnerInstance.lengthInSeconds;
            else
                _progress = 1.0f;
        }

        public static float GetLevelProgress()
        {
            return _progress;
        }

        private void GameLevelUpdated(GameManager.GameLevel level)
        {
            // List.Find returns null when no entry matches the level, so the .levelSpawnerPrefab
            // access then throws.
            _levelSpawnerPrefab = gameLevelSpawnerPrefabs.Find(levelPrefab => levelPrefab.level.Equals(level))
                .levelSpawnerPrefab;
        }

        private void Initialize()
        {
            if (_levelSpawnerPrefab && !_levelSpawnerInstance)
            {
                _levelSpawnerInstance = Instantiate(_levelSpawnerPrefab);
                // The handler goes with this instance and is destroyed with it in Dispose.
                _levelSpawnerInstance.OnLevelFinished += LevelFinished;
            }

            _progress = 0.0f;
            _playingLevel = true;
        }

        private void LevelFinished()
        {
            OnLevelFinish?.Invoke();
        }

        private void Dispose()
        {
            if (_levelSpawnerInstance)
            {
                Destroy(_levelSpawnerInstance.gameObject);
                _levelSpawnerInstance = null;
                // The progress value is kept, so GetLevelProgress still returns the last value
                // until the next Initialize.
                _playingLevel = false;
            }
        }
    }
}
