/*
 * Runs the game's state machine. It listens for UI, player, enemy and level events and moves
 * through GameState values, announcing each real change through OnGameStateChanged. After each
 * event-driven transition it saves persistent data. The current state, combo and multiplier are
 * static, so every caller shares one copy. Every accepted state change also resets the combo,
 * which is why the combo only builds up within a single state.
 */
using System;
using Canvas;
using Enemy;
using Game;
using Level;
using UnityEngine;
using Player;

namespace Game
{
    public class GameManager : MonoBehaviour
    {
        public delegate void GameStateChange(GameState state);
        public static event GameStateChange OnGameStateChanged;
        public static event Action<GameLevel> OnGameLevelChanged;
        public static event Action<int> OnComboChanged;
        public enum GameLevel
        {
            Level1,
            Level2,
            Level3,
            Level4,
            Level5
        }
        
        public enum GameState
        {
            MainMenu,
            InitLevelSelect,
            LevelSelect,
            InitLevel,
            PlayLevel,
            FinishLevel,
            DeadLevel
        }

        public static float GameSpeed = 1.6666667f;
        /// <summary>
        /// Running combo total. It grows by _comboMultiplier on each enemy kill and returns to zero
        /// on every state change.
        /// </summary>
        private static int _combo = 0;
        /// <summary>
        /// Amount added to the combo per kill. While it stays 0, kills leave the combo unchanged.
        /// </summary>
        private static int _comboMultiplier = 0;
        private static GameState _currentState = GameState.MainMenu;

        private void Awake()
        {
            Application.targetFrameRate = 60;
        }

        private void OnEnable()
        {
            CanvasManager.OnEnterLevelSelection += EnterLevelSelection;
            CanvasManager.OnRetryLevel += StartGame;
            PlayerManager.OnPlayerDead += PlayerDead;
            EnemyController.OnEnemyKilled += EnemyKilled;
            LevelManager.OnLevelFinish += LevelFinished;
        }
        
        private void OnDisable()
        {
            CanvasManager.OnEnterLevelSelection -= EnterLevelSelection;
            CanvasManager.OnRetryLevel -= StartGame;
            PlayerManager.OnPlayerDead -= PlayerDead;
            EnemyController.OnEnemyKilled -= EnemyKilled;
            LevelManager.OnLevelFinish -= LevelFinished;
        }

        private void Start()
        {
            ChangeGameState(_currentState);
        }

        public static void SelectLevel(GameLevel level)
        {
            // Listeners must learn the level before StartGame raises InitLevel, because
            // LevelManager picks its spawner prefab here and instantiates it on InitLevel.
            OnGameLevelChanged?.Invoke(level);
            StartGame();
        }

        private static void EnterLevelSelection()
        {
            // The two steps let listeners react to an init phase first. Each transition also
            // resets the combo.
            ChangeGameState(GameState.InitLevelSelect);
            ChangeGameState(GameState.LevelSelect);
            PersistentDataManager.SavePersistentData();
        }

        private static void StartGame()
        {
            // Going through InitLevel before PlayLevel lets LevelManager destroy the old spawner
            // and create the new one. A retry from DeadLevel or FinishLevel takes the same path.
            ChangeGameState(GameState.InitLevel);
            ChangeGameState(GameState.PlayLevel);
            PersistentDataManager.SavePersistentData();
        }

        private static void PlayerDead()
        {
            ChangeGameState(GameState.DeadLevel);
            PersistentDataManager.SavePersistentData();
        }
        
        private static void LevelFinished()
        {
            ChangeGameState(GameState.FinishLevel);
            PersistentDataManager.SavePersistentData();
        }

        private static void EnemyKilled()
        {
            // Example: with multiplier 2, two kills take the combo from 0 to 2 and then 4.
            // Listeners receive 3 and 5, because the event always sends the stored value plus one.
            _combo += _comboMultiplier;
            OnComboChanged?.Invoke(_combo+1);
        }

        public static int GetCombo()
        {
            return _combo;
        }

        public static void SetComboMultiplier(int multiplier)
        {
            _comboMultiplier = multiplier;
        }
        
        private static void ResetCombo()
        {
            _combo = 0;
            // Sends 1, not 0, matching the plus-one value EnemyKilled sends.
            OnComboChanged?.Invoke(_combo+1);
        }

        private static void ChangeGameState(GameState newState)
        {
            // A request for the state already held does nothing: no combo reset, no event.
            // Listeners run before _currentState is updated, so during the callback GetCombo is 0
            // but the stored state is still the old one.
            if (!_currentState.Equals(newState))
            {
                ResetCombo();
                OnGameStateChanged?.Invoke(newState);
                _currentState = newState;
            }
        }
    }
}
