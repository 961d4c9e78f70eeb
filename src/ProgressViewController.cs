using Game;
using Level;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slides the bar marker along its container to show level progress.
/// </summary>
public class ProgressViewController : MonoBehaviour
{
    private Image _progressBar;
    private float _maxWidth;
    private float _offset;
    private bool _running;

    private void Awake()
    {
        _progressBar = transform.Find("ProgressBar").GetComponent<Image>();
    }

    private void OnEnable()
    {
        Initialize();
        GameManager.OnGameStateChanged += GameManagerOnGameStateChanged;
    }

    private void OnDisable()
    {
        GameManager.OnGameStateChanged -= GameManagerOnGameStateChanged;
    }

    /// <summary>
    /// Only death stops the marker. On level finish it keeps following the progress value.
    /// </summary>
    private void GameManagerOnGameStateChanged(GameManager.GameState state)
    {
        switch (state)
        {
            case GameManager.GameState.PlayLevel: _running = true;
                break;
            
            case GameManager.GameState.DeadLevel: _running = false;
                break;
        }
    }

    /// <summary>
    /// This runs on every enable, so the track is re-measured each time. For a 300-wide container
    /// and a 20-wide bar, _maxWidth is 280, which keeps the marker inside the container.
    /// </summary>
    private void Initialize()
    {
        _running = true;
        _offset = _progressBar.rectTransform.rect.width;
        _maxWidth = GetComponent<RectTransform>().rect.width - _offset;
    }

    private void Update()
    {
        if (!_running) return;
        var progress = LevelManager.GetLevelProgress();
        var rectTransform = _progressBar.rectTransform;
        var position = rectTransform.anchoredPosition;
        // With _maxWidth 280, a progress of 0.5 places the marker at x = 140.
        position.x = progress * _maxWidth;
        rectTransform.anchoredPosition = position;
    }
}
