/*
 * Runs the level-select avatar, which walks between stops 5 units apart on x, switches between
 * walk and idle animations, and on Fire walks forward into a level's spot. OnEnable puts the
 * avatar back at the last confirmed stop, reads how many levels are unlocked and reveals the level
 * 2 and level 3 markers to match. Update reads input and then moves the avatar toward
 * _nextPlayerPos at 5 units per second. Facing Vector3.forward acts as a lock: once a level is
 * chosen, left, right and Fire input are all ignored.
 */
using System;
using TMPro;
using UnityEngine;

public class LevelSelectController : MonoBehaviour
{
    public Transform LevelSelectPlayer;

    private Animator _playerAnimator;
    /// <summary>
    /// Records the last animation started, so Update calls Play only when the state changes and
    /// doesn't restart the clip every frame.
    /// </summary>
    private string _currentAnimation = "Idle";
    private Vector3 _nextPlayerPos;
    /// <summary>
    /// Kept across disable and enable, so reopening the screen returns the avatar to the stop it
    /// last confirmed.
    /// </summary>
    private Vector3 _lastSelectLevelPosition;

    private int _unlockedLevels;
    private SpriteRenderer _level2Renderer;
    private SpriteRenderer _level3Renderer;
    
    private void Awake()
    {
        _playerAnimator = LevelSelectPlayer.GetComponent<Animator>();
        _lastSelectLevelPosition = LevelSelectPlayer.position;
        _level2Renderer = transform.Find("LevelSelect_2").GetComponent<SpriteRenderer>();
        _level3Renderer = transform.Find("LevelSelect_3").GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        Initialize();
        _playerAnimator.speed = 1.0f;
        _playerAnimator.Play("Idle");

        LevelSelectPlayer.forward = Vector3.back + Vector3.up / 3.0f;

        _unlockedLevels = Game.PersistentDataManager.GetUnlockedLevels();

        // One unlocked level reveals the level 2 marker, and two reveal level 3 as well.
        if (_unlockedLevels > 0)
        {
            _level2Renderer.color = Color.white;
            _level2Renderer.transform.Find("LockImage").gameObject.SetActive(false);
            _level2Renderer.transform.Find("LevelMultiplierText").GetComponent<TextMeshPro>().color = Color.white;
        }

        if (_unlockedLevels > 1)
        {
            _level3Renderer.color = Color.white;
            _level3Renderer.transform.Find("LockImage").gameObject.SetActive(false);
            _level3Renderer.transform.Find("LevelMultiplierText").GetComponent<TextMeshPro>().color = Color.white;
        }
    }

    private void Update()
    {
        HandleInput();

        // A squared distance above 0.01 means more than 0.1 units away. Within that, the avatar
        // snaps to the target and goes idle.
        if (Vector3.SqrMagnitude(LevelSelectPlayer.position - _nextPlayerPos) > 0.01)
        {
            LevelSelectPlayer.position = Vector3.MoveTowards(LevelSelectPlayer.position, _nextPlayerPos,
                Time.deltaTime * 5);

            if (_currentAnimation != "Walking")
            {
                _playerAnimator.speed = 1.0f;
                _playerAnimator.Play("Walking");
                _currentAnimation = "Walking";
            }
        }
        else
        {
            LevelSelectPlayer.position = _nextPlayerPos;

            if (_currentAnimation != "Idle")
            {
                _playerAnimator.speed = 1.0f;
                _playerAnimator.Play("Idle");
                _currentAnimation = "Idle";
                
                LevelSelectPlayer.forward = Vector3.back;
            }
        }
    }

    private void Initialize()
    {
        LevelSelectPlayer.position = _lastSelectLevelPosition;

        _nextPlayerPos = LevelSelectPlayer.position;
    }

    private void HandleInput()
    {
        if (CnControls.CnInputManager.GetButtonDown("MoveRight"))
        {
            if (LevelSelectPlayer.forward == Vector3.forward)
            {
                return;
            }

            // Stops are x = 0, 5, 10, 15 and 20. Moving right is allowed only from a target below
            // 20, and moving left only from a target of 1 or more, so the target stays inside 0 to
            // 20.
            if (_nextPlayerPos.x < 20)
            {
                // A new step is accepted only when the avatar is within 1 unit of its current
                // target, so steps can't stack up while it is still walking.
                if (Mathf.Abs(_nextPlayerPos.x - LevelSelectPlayer.position.x) < 1)
                {
                    _nextPlayerPos.x += 5;
                    LevelSelectPlayer.forward = Vector3.right;
                }
            }
        }

        if (CnControls.CnInputManager.GetButtonDown("MoveLeft"))
        {
            if (LevelSelectPlayer.forward == Vector3.forward)
            {
                return;
            }

            if (_nextPlayerPos.x >= 1)
            {
                if (Mathf.Abs(_nextPlayerPos.x - LevelSelectPlayer.position.x) < 1)
                {
                    _nextPlayerPos.x -= 5;
                    LevelSelectPlayer.forward = Vector3.left;
                }
            }
        }

        if (CnControls.CnInputManager.GetButtonDown("Fire1"))
        {
            // Level spots are at x 5, 10 and 15. Spot 10 needs at least one unlocked level and
            // spot 15 needs two, and nothing happens if a level is already chosen.
            if ((Math.Abs(LevelSelectPlayer.position.x - 5f) < 0.01f ||
                 (_unlockedLevels >= 1 && Math.Abs(LevelSelectPlayer.position.x - 10f) < 0.01f) ||
                 (_unlockedLevels >= 2 && Math.Abs(LevelSelectPlayer.position.x - 15f) < 0.01f)) &&
                LevelSelectPlayer.forward != Vector3.forward)
            {
                _lastSelectLevelPosition = LevelSelectPlayer.position;
                LevelSelectPlayer.forward = Vector3.forward;

                _playerAnimator.speed = 0.5f;
                _playerAnimator.Play("Walking");

                // The confirmed choice walks the avatar 3 units forward in z, at half animation
                // speed.
                _nextPlayerPos.z += 3f;
            }
        }
    }
}
