/*
 * Owns the single player instance. Awake creates it and stores it and its weapon controller in
 * static fields, and the manager then shows, hides and controls it as the game state changes.
 * Forward movement plus left and right input are fed in each physics step, and fire input each
 * frame, but only while controls are enabled. The player's death is passed on through the static
 * OnPlayerDead event, and equip events from the inventory swap the player's weapon.
 */
using Game;
using UnityEngine;

namespace Player
{
    public class PlayerManager : MonoBehaviour
    {
        public PlayerController PlayerControllerPrefab;

        public static event System.Action OnPlayerDead;
        /// <summary>
        /// Static, so GetPlayerControllerInstance can reach the player from anywhere. Each
        /// manager's Awake replaces it with a new instance.
        /// </summary>
        private static PlayerController _playerControllerInstance;
        private static PlayerWeaponController _playerWeaponController;

        private bool _playerControlsEnabled;

        private Vector3 _originalPosition;

        private void Awake()
        {
            _playerControllerInstance = Instantiate(PlayerControllerPrefab);
            _playerWeaponController = _playerControllerInstance.GetComponent<PlayerWeaponController>();
            // Captured right after creation and used to put the player back in place on InitLevel.
            _originalPosition = _playerControllerInstance.transform.position;

            // The player starts hidden until a level begins.
            DisablePlayer();
        }

        private void FixedUpdate()
        {
            HandlePlayerMovement();
        }

        private void Update()
        {
            HandlePlayerAction();
        }

        private void OnEnable()
        {
            GameManager.OnGameStateChanged += GameStateUpdated;
            InventoryManager.OnEquipWeapon += EquipWeapon;
            // Relies on Awake having created the instance, since Awake runs before OnEnable on the
            // same object.
            _playerControllerInstance.OnDeath += PlayerDead;
        }

        private void OnDisable()
        {
            GameManager.OnGameStateChanged -= GameStateUpdated;
            InventoryManager.OnEquipWeapon -= EquipWeapon;
            _playerControllerInstance.OnDeath -= PlayerDead;
        }

        private void PlayerDead()
        {
            if (OnPlayerDead != null)
            {
                OnPlayerDead();
            }
        }
        
        private void EquipWeapon(InventoryManager.WeaponType weaponType)
        {
            _playerWeaponController.EquipAndInstantiateWeapon(
                InventoryManager.GetWeapon(weaponType));
        }

        private void GameStateUpdated(GameManager.GameState state)
        {
            switch (state)
            {
                case GameManager.GameState.InitLevel:
                    // Shows the player without enabling controls; movement starts only at
                    // PlayLevel.
                    EnablePlayer();
                    break;
                case GameManager.GameState.PlayLevel:
                    EnablePlayerControls();
                    // Initialize resets speed, flags, velocity and the sideways target as play
                    // begins.
                    _playerControllerInstance.Initialize();
                    break;
                case GameManager.GameState.FinishLevel:
                    DisablePlayerControls();
                    // Invincibility keeps late hits from killing a player who has already
                    // finished.
                    _playerControllerInstance.SetInvincible();
                    break;
                case GameManager.GameState.DeadLevel:
                    DisablePlayerControls();
                    break;
                case GameManager.GameState.MainMenu:
                    DisablePlayer();
                    break;
                case GameManager.GameState.LevelSelect:
                    DisablePlayer();
                    break;
            }
        }

        private void EnablePlayer()
        {
            _playerControllerInstance.transform.position = _originalPosition;
            _playerControllerInstance.gameObject.SetActive(true);
            // The saved weapon is equipped only when none is held, so a weapon from an earlier
            // equip event is kept.
            if (!_playerWeaponController.HasWeaponEquipped())
            {
                _playerWeaponController.EquipAndInstantiateWeapon(
                    InventoryManager.GetWeapon(PersistentDataManager.GetEquippedWeapon()));
            }
        }

        private void DisablePlayer()
        {
            _playerControllerInstance.gameObject.SetActive(false);
        }

        private void EnablePlayerControls()
        {
            _playerControlsEnabled = true;
        }

        private void DisablePlayerControls()
        {
            _playerControlsEnabled = false;
        }

        private void HandlePlayerMovement()
        {
            if (!_playerControlsEnabled)
            {
                return;
            }

            // The player always runs forward. A unit direction makes the reported speed equal the
            // game speed.
            var direction = Vector3.forward;

            _playerControllerInstance.MovePlayer(direction);

            // If both buttons are held, both run and cancel out until the ±3 clamp is reached.
            if (CnControls.CnInputManager.GetButton("MoveLeft"))
            {
                _playerControllerInstance.MoveLeft();
            }

            if (CnControls.CnInputManager.GetButton("MoveRight"))
            {
                _playerControllerInstance.MoveRight();
            }
        }

        private void HandlePlayerAction()
        {
            if (!_playerControlsEnabled)
            {
                return;
            }

            // GetButton is true every frame the button is held, so FireWeapon is called each of
            // those frames.
            if (CnControls.CnInputManager.GetButton("Fire1"))
            {
                _playerControllerInstance.FireWeapon();
            }
        }

        public static PlayerController GetPlayerControllerInstance()
        {
            return _playerControllerInstance;
        }
    }
}
