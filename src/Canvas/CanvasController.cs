/*
 * Shows and hides the pieces of one UI canvas and turns button clicks into events. Awake looks up
 * every child by name once, so every other method only toggles GameObjects or sets text on those
 * cached references. The Enable and Disable methods are grouped by screen, but some of them touch
 * the same elements. For example, the level select button is shown by both the game over and the
 * level complete screens, yet only DisableGameOverScreen hides it. A caller combines these calls
 * to build whole screens, and the three Click methods only relay to subscribers.
 */
using System;
using Game;
using TMPro;
using UnityEngine;

namespace Canvas
{
    public class CanvasController : MonoBehaviour
    {
        /// <summary>
        /// Child references filled by Awake; every method below assumes its lookup found the child.
        /// </summary>
        private Transform _moveLeftButton;
        private Transform _moveRightButton;
        private Transform _shootButton;
        private Transform _startGameButton;
        private Transform _gameOverText;
        private Transform _levelCompleteText;
        private Transform _currencyView;
        private Transform _retryLevelButton;
        private Transform _levelSelectButton;
        private Transform _storeMenuButton;
        private Transform _storeMenuPanel;
        private Transform _settingsMenuPanel;
        private Transform _aboutMenuPanel;
        private TextMeshProUGUI _currencyText;
        private Transform _comboViewPanel;
        private Transform _levelSelectPanel;
        private Transform _settingsMenuButton;
        private ProgressViewController _progressView;
        /// <summary>
        /// Raised by ClickLevelSelect, ClickExitGame and ClickRetryLevel; with no subscriber a
        /// click does nothing.
        /// </summary>
        public event Action OnLevelSelectButtonClicked;
        public event Action OnExitGameButtonClicked;
        public event Action OnRetryLevelButtonClicked;

        /// <summary>
        /// Transform.Find matches direct children by exact name and returns null when none matches,
        /// so a renamed child leaves its field null and the first method that touches it throws.
        /// The CurrencyView and ProgressView lookups throw already here, because GetComponent is
        /// called on the result.
        /// </summary>
        private void Awake()
        {
            _moveLeftButton = transform.Find("MoveLeftButton");
            _moveRightButton = transform.Find("MoveRightButton");
            _shootButton = transform.Find("ShootButton");
            _startGameButton = transform.Find("StartGameButton");
            _gameOverText = transform.Find("GameOverText");
            _levelCompleteText = transform.Find("LevelCompleteText");
            _currencyView = transform.Find("CurrencyView");
            _currencyText = _currencyView.Find("CurrencyText").GetComponent<TextMeshProUGUI>();
            _comboViewPanel = transform.Find("ComboViewPanel");
            _retryLevelButton = transform.Find("RetryLevelButton");
            _levelSelectButton = transform.Find("LevelSelectButton");
            _storeMenuButton = transform.Find("StoreMenuButton");
            _storeMenuPanel = transform.Find("StoreMenuPanel");
            _settingsMenuPanel = transform.Find("SettingsMenuPanel");
            _settingsMenuButton = transform.Find("SettingsMenuButton");
            _aboutMenuPanel = transform.Find("AboutMenuPanel");
            _levelSelectPanel = transform.Find("LevelSelectPanel");
            _progressView = transform.Find("ProgressView").GetComponent<ProgressViewController>();
        }

        private void Start()
        {
            // Sets the starting text straight from the inventory; later updates arrive through
            // SetCurrencyText.
            _currencyText.text = "$" + InventoryManager.GetCurrency();
            // Closing the settings panel here also runs its side effects, so startup sets
            // Time.timeScale to 1 and unpauses music.
            CloseStoreMenu();
            CloseSettingsMenu();
            CloseAboutWindow();
        }

        public void DisableActionInputs()
        {
            _moveLeftButton.gameObject.SetActive(false);
            _moveRightButton.gameObject.SetActive(false);
            _shootButton.gameObject.SetActive(false);
        }
        
        public void EnableActionInput()
        {
            _moveLeftButton.gameObject.SetActive(true);
            _moveRightButton.gameObject.SetActive(true);
            _shootButton.gameObject.SetActive(true);
        }

        public void EnableProgressView()
        {
            _progressView.gameObject.SetActive(true);
            _comboViewPanel.gameObject.SetActive(true);
        }
        
        public void DisableProgressView()
        {
            _progressView.gameObject.SetActive(false);
            _comboViewPanel.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Hides only the start button while it shows the currency view and settings button;
        /// EnableMainMenu does the exact reverse.
        /// </summary>
        public void DisableMainMenu()
        {
            _startGameButton.gameObject.SetActive(false);
            _currencyView.gameObject.SetActive(true);
            _settingsMenuButton.gameObject.SetActive(true);
        }

        public void EnableMainMenu()
        {
            _startGameButton.gameObject.SetActive(true);
            _currencyView.gameObject.SetActive(false);
            _settingsMenuButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Also shows the level select button, but DisableLevelCompleteScreen hides only the text,
        /// so the button stays until DisableGameOverScreen or another call hides it.
        /// </summary>
        public void EnableLevelCompleteScreen()
        {
            _levelCompleteText.gameObject.SetActive(true);
            _levelSelectButton.gameObject.SetActive(true);
        }

        public void DisableLevelCompleteScreen()
        {
            _levelCompleteText.gameObject.SetActive(false);
        }


        public void EnableGameOverScreen()
        {
            _gameOverText.gameObject.SetActive(true);
            _retryLevelButton.gameObject.SetActive(true);
            _levelSelectButton.gameObject.SetActive(true);
        }
        
        public void DisableGameOverScreen()
        {
            _gameOverText.gameObject.SetActive(false);
            _retryLevelButton.gameObject.SetActive(false);
            _levelSelectButton.gameObject.SetActive(false);
        }

        public void EnableLevelSelectScreen()
        {
            _storeMenuButton.gameObject.SetActive(true);
            _levelSelectPanel.gameObject.SetActive(true);
        }

        public void DisableLevelSelectScreen()
        {
            _storeMenuButton.gameObject.SetActive(false);
            _levelSelectPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the prefix is added and the caller formats the number, so "250" is shown as "$250".
        /// </summary>
        public void SetCurrencyText(string text)
        {
            _currencyText.text = "$" + text;
        }

        public void ClickLevelSelect()
        {
            OnLevelSelectButtonClicked?.Invoke();
        }

        public void ClickExitGame()
        {
            OnExitGameButtonClicked?.Invoke();
        }

        public void ClickRetryLevel()
        {
            OnRetryLevelButtonClicked?.Invoke();
        }

        public void OpenStoreMenu()
        {
            _storeMenuPanel.gameObject.SetActive(true);
        }
        
        public void CloseStoreMenu()
        {
            _storeMenuPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// A timeScale of 0 makes Time.deltaTime 0, so anything that advances by it each frame,
        /// such as the enemy spawner's movement, stops while this panel is open.
        /// </summary>
        public void OpenSettingsMenu()
        {
            _settingsMenuPanel.gameObject.SetActive(true);
            Time.timeScale = 0f;
            AudioManager.PauseMusic();
        }
        
        /// <summary>
        /// Sets timeScale to exactly 1 rather than any earlier value, and unpauses music even when
        /// the menu was not open, as happens in Start.
        /// </summary>
        public void CloseSettingsMenu()
        {
            _settingsMenuPanel.gameObject.SetActive(false);
            Time.timeScale = 1f;
            AudioManager.UnpauseMusic();
        }

        public void OpenAboutWindow()
        {
            _aboutMenuPanel.gameObject.SetActive(true);
        }
        
        public void CloseAboutWindow()
        {
            _aboutMenuPanel.gameObject.SetActive(false);
        }
    }
}
