/*
 * Drives the CanvasController from game events: it listens to the canvas's click events and to the
 * static state and currency events, and maps each one to a screen layout built from the
 * controller's Enable and Disable calls. Retry and level selection are passed on again as static
 * events for other systems.
 */
using System;
using Game;
using UnityEngine;
namespace Canvas
{
    public class CanvasManager : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before OnEnable runs, because OnEnable subscribes to its events
        /// straight away.
        /// </summary>
        public CanvasController Canvas;

        public static event Action OnEnterLevelSelection;
        public static event Action OnRetryLevel;
        
        private void Start()
        {
            SetToMenu();
        }
        
        private void OnEnable()
        {
            Canvas.OnLevelSelectButtonClicked += SetToLevelSelection;
            Canvas.OnExitGameButtonClicked += ExitGame;
            Canvas.OnRetryLevelButtonClicked += RetryLevel;

            Game.GameManager.OnGameStateChanged += GameStateChanged;
            Game.InventoryManager.OnCurrencyChanged += CurrencyChanged;
        }

        /// <summary>
        /// Mirrors OnEnable so the static events keep no reference to a disabled or destroyed
        /// manager.
        /// </summary>
        private void OnDisable()
        {
            Canvas.OnExitGameButtonClicked -= ExitGame;
            Canvas.OnLevelSelectButtonClicked -= SetToLevelSelection;
            Canvas.OnRetryLevelButtonClicked -= RetryLevel;
            
            Game.GameManager.OnGameStateChanged -= GameStateChanged;
            Game.InventoryManager.OnCurrencyChanged -= CurrencyChanged;
        }

        /// <summary>
        /// Called only from Start; no game state leads back to this layout.
        /// </summary>
        private void SetToMenu()
        {
            Canvas.DisableActionInputs();
            Canvas.EnableMainMenu();
            Canvas.DisableGameOverScreen();            
            Canvas.DisableLevelCompleteScreen();
            Canvas.DisableActionInputs();
            Canvas.DisableLevelSelectScreen();
            Canvas.DisableProgressView();
        }
        
        private void SetToGame()
        {
            Canvas.EnableActionInput();
            Canvas.DisableMainMenu();
            Canvas.DisableGameOverScreen();            
            Canvas.DisableLevelCompleteScreen();
            Canvas.DisableLevelSelectScreen();
            Canvas.EnableProgressView();
        }

        /// <summary>
        /// Raises OnEnterLevelSelection only after the layout has switched, so listeners find the
        /// level select panel already active.
        /// </summary>
        private void SetToLevelSelection()
        {
            Canvas.DisableActionInputs();
            Canvas.DisableMainMenu();
            Canvas.DisableGameOverScreen();
            Canvas.DisableLevelCompleteScreen();
            Canvas.DisableProgressView();
            Canvas.EnableLevelSelectScreen();
            
            OnEnterLevelSelection?.Invoke();
        }

        /// <summary>
        /// The dead and level-complete layouts only disable input and overlay their screen; the
        /// progress view and the rest of the game layout stay as they were.
        /// </summary>
        private void SetToDead()
        {
            Canvas.DisableActionInputs();
            Canvas.EnableGameOverScreen();
        }
        private void SetToLevelComplete()
        {
            Canvas.DisableActionInputs();
            Canvas.EnableLevelCompleteScreen();
        }

        private void GameStateChanged(GameManager.GameState state)
        {
            // The MainMenu state opens level selection rather than the start-button layout; any
            // state not listed leaves the canvas unchanged.
            switch (state)
            {
                case GameManager.GameState.MainMenu:
                    SetToLevelSelection();
                    break;
                case GameManager.GameState.DeadLevel:
                    SetToDead();
                    break;
                case GameManager.GameState.PlayLevel:
                    SetToGame();
                    break;
                case GameManager.GameState.FinishLevel:
                    SetToLevelComplete();
                    break;
            }
        }

        /// <summary>
        /// Only the new amount is shown; the before value is ignored.
        /// </summary>
        private void CurrencyChanged(int before, int after)
        {
            Canvas.SetCurrencyText(after.ToString());
        }
        
        private static void ExitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// Relays the canvas's instance event to the static OnRetryLevel, so listeners need no
        /// reference to this manager or the canvas.
        /// </summary>
        private static void RetryLevel()
        {
            OnRetryLevel?.Invoke();
        }
    }
}
