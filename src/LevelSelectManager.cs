/*
 * Keeps one level-select instance in a static field, created by the first manager to wake. It
 * shows the instance when the game state becomes InitLevelSelect, leaves it as it is for
 * LevelSelect, and hides it for every other state. OnEnable hides it before subscribing.
 */
using Game;
using UnityEngine;

public class LevelSelectManager : MonoBehaviour
{
    public LevelSelectController LevelSelectPrefab;

    private static LevelSelectController _levelSelectInstance;

    private void Awake()
    {
        if (_levelSelectInstance == null)
        {
            _levelSelectInstance = Instantiate(LevelSelectPrefab);
        }
    }
    
    private void OnEnable()
    {
        DisableLevelSelect();
        GameManager.OnGameStateChanged += GameStateChanged;
    }

    private void OnDisable()
    {
        GameManager.OnGameStateChanged -= GameStateChanged;
    }

    private void GameStateChanged(GameManager.GameState state)
    {
        switch (state)
        {
            case GameManager.GameState.InitLevelSelect:
                EnableLevelSelect();
                break;
            case GameManager.GameState.LevelSelect:
                // Leaves visibility unchanged, so the screen shown by InitLevelSelect stays up.
                break;
            default:
                DisableLevelSelect();
                break;
        }
    }

    private void EnableLevelSelect()
    {
        _levelSelectInstance.gameObject.SetActive(true);
    }

    private void DisableLevelSelect()
    {
        _levelSelectInstance.gameObject.SetActive(false);
    }

    public static Transform GetLevelSelectPlayerTransform()
    {
        return _levelSelectInstance.LevelSelectPlayer;
    }
}
