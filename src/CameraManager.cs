/*
 * Points the main camera at the right target whenever the game state changes, and sets the
 * camera's position locks to suit that state.
 */
using Game;
using Player;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    [SerializeField] private MainCameraController _mainCameraController;

    private void OnEnable()
    {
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
            // In level select the camera follows the level-select player transform. During play it
            // follows the player controller, with a different set of lock flags.
            case GameManager.GameState.LevelSelect:
                _mainCameraController.SetFollowTarget(LevelSelectManager.GetLevelSelectPlayerTransform());
                _mainCameraController.SetLockPosition(false, true, true);
                break;
            case GameManager.GameState.PlayLevel:
                _mainCameraController.SetFollowTarget(PlayerManager.GetPlayerControllerInstance().transform);
                _mainCameraController.SetLockPosition(true, true, false);
                break;
            // Both end states drop the follow target. States not listed here leave the camera as
            // it is.
            case GameManager.GameState.FinishLevel:
            case GameManager.GameState.DeadLevel:
                _mainCameraController.UnsetFollowTarget();
                break;
        }
    }
}
