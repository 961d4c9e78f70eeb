/*
 * Moves forward along z at game speed and, once per spawn interval, rolls separately for three
 * enemy kinds. Each kind that passes its roll is taken from its own pool and placed in a lane at
 * the spawner's position. The chances for exploding and turret enemies start at zero and grow with
 * elapsed time multiplied by difficulty.
 */
using Game;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;

public class ContinuousEnemySpawner : MonoBehaviour
{
    public Enemy.DefaultEnemyBehaviour defaultEnemyPrefab;
    public Enemy.ExplodingEnemyBehaviour explodingEnemyPrefab;
    public Enemy.TurretEnemyBehaviour turretEnemyPrefab;
    public Vector3 startPosition;
    private float _moveSpeed;
    /// <summary>
    /// _acc counts time toward the next spawn check; _totalAcc is the time since the last enable
    /// and drives the spawn chances.
    /// </summary>
    private float _acc;
    private float _totalAcc;
    private float _spawnInterval;
    private DynamicGameObjectPool _defaultEnemyPool;
    private DynamicGameObjectPool _explodingEnemyPool;
    private DynamicGameObjectPool _turretEnemyPool;
    public float difficulty = 1f;
    private bool _stopped;
    
    private void Awake()
    {
        _defaultEnemyPool = new DynamicGameObjectPool(5, defaultEnemyPrefab.gameObject);
        _explodingEnemyPool = new DynamicGameObjectPool(3, explodingEnemyPrefab.gameObject);
        _turretEnemyPool = new DynamicGameObjectPool(3, turretEnemyPrefab.gameObject);
    }

    private void Start()
    {
        transform.position = startPosition;
        // GameSpeed is read only once here, so later changes to it do not affect speed or
        // interval; a speed of 2 gives a check every 1 second.
        _moveSpeed = GameManager.GameSpeed;
        _spawnInterval = 2f / GameManager.GameSpeed;
    }

    private void Update()
    {
        if(_stopped) return;
        var deltaTime = Time.deltaTime;
        _acc += deltaTime;
        _totalAcc += deltaTime;
        transform.position += Vector3.forward * (_moveSpeed * deltaTime);
        // At most one check happens per frame, and subtracting the interval keeps the remainder,
        // so 2.3 seconds against a 2-second interval leaves 0.3.
        if (_acc > _spawnInterval)
        {
            var explodingRoll = Random.Range(0, 100);
            var turretRoll = Random.Range(0, 100);
            var defaultRoll = Random.Range(0, 100);
            
            // Integer Random.Range excludes its upper bound, so each roll is 0 to 99. After 30
            // seconds at difficulty 1, the exploding threshold is 90, which rolls of 91 to 99 pass
            // (9%), and the turret threshold is 92.5 (7%). At the start, the default threshold of
            // 49 lets rolls of 50 to 99 pass (50%).
            if(explodingRoll > 100 - _totalAcc*difficulty/3f) SpawnExplodingEnemy();
            if(turretRoll > 100 - _totalAcc*difficulty/4f) SpawnTurretEnemy();
            if(defaultRoll > 49 - _totalAcc*difficulty/64) SpawnDefaultEnemy();
            _acc -= _spawnInterval;
        }
    }

    public void StopSpawn()
    {
        _stopped = true;
    }

    private void OnEnable()
    {
        _acc = 0;
        _totalAcc = 0;
        _stopped = false;
    }

    private void OnDisable()
    {
        _defaultEnemyPool.DisableAllGameObjects();
        _explodingEnemyPool.DisableAllGameObjects();
        _turretEnemyPool.DisableAllGameObjects();
    }

    public void OnDestroy()
    {       
        _defaultEnemyPool.DestroyAllGameObjects();
        _explodingEnemyPool.DestroyAllGameObjects();
        _turretEnemyPool.DestroyAllGameObjects();
    }

    private void SpawnDefaultEnemy()
    {
        var go = _defaultEnemyPool.GetGameObject();
        // Reparenting to the spawner's parent keeps the enemy in place while the spawner moves on.
        go.transform.SetParent(transform.parent);
        var spawnPosition = transform.position;
        
        spawnPosition.x = (new[] {-2f, -1f, 1f, 2f})[Random.Range(0, 4)];
        
        go.transform.position = spawnPosition;
    }
    
    private void SpawnExplodingEnemy()
    {
        var go = _explodingEnemyPool.GetGameObject();
        go.transform.SetParent(transform.parent);
        var spawnPosition = transform.position;

        spawnPosition.x = (new[] { -2.5f, -1.5f, -0.5f, 0.5f, 1.5f, 2.5f })[Random.Range(0, 6)];
        
        go.transform.position = spawnPosition;
    }
    
    private void SpawnTurretEnemy()
    {
        var go = _turretEnemyPool.GetGameObject();
        go.transform.SetParent(transform.parent);
        var spawnPosition = transform.position;
        
        spawnPosition.x = (new[] {-3f,0f,3f})[Random.Range(0, 3)];
        
        go.transform.position = spawnPosition;
    }
}
