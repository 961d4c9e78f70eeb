/*
 * Builds an endless-looking level from pooled segments laid end to end along z, and ends the level
 * with a finish trigger once its time runs out. Awake creates the pool, finds the child enemy
 * spawner and publishes this level's game speed. Start turns segment length and speed into a spawn
 * interval, then lays the first batch of segments. Update adds one more segment each interval
 * until the time limit is reached. Both Stop and the time limit set _stopped and halt enemy
 * spawning, but only the time limit places the finish line.
 */
using System;
using Game;
using UnityEngine;
using UnityEngine.Serialization;
using Utils;

namespace Level
{
    public class RepeatableLevelSpawner : MonoBehaviour
    {
        public LevelSegment levelSegmentPrefab;
        public int levelSegments;
        public Vector3 spawnOffset;
        public float lengthInSeconds;
        public LevelFinishTrigger levelFinishTriggerPrefab;
        [Range(0, 2)] public int levelNumber;

        public event Action OnLevelFinished;

        private float _levelLength;
        private int _currentSegment;
        private DynamicGameObjectPool _levelPool;
        private float _spawnInterval;
        private float _acc;
        private float _totalAcc;
        private bool _stopped;
        private ContinuousEnemySpawner _enemySpawner;
        private float _spawnersTimeDiff;

        public float gameSpeed;
        public int scoreMultiplier;

        private void Awake()
        {
            _levelPool = new DynamicGameObjectPool(levelSegments + 1, levelSegmentPrefab.gameObject);
            _enemySpawner = transform.GetComponentInChildren<ContinuousEnemySpawner>();
            // Set in Awake so that Start, here and in other components, reads this level's speed
            // and not a value left by an earlier level.
            GameManager.GameSpeed = gameSpeed;
        }

        private void Start()
        {
            _levelLength = levelSegmentPrefab.GetSegmentLength();
            // The time needed to travel one segment at game speed: a segment 20 long at speed 10
            // gives one new segment every 2 seconds.
            _spawnInterval = _levelLength / GameManager.GameSpeed;
            // The time needed to cover the enemy spawner's start z at game speed: a z of 50 at
            // speed 10 gives 5 seconds.
            _spawnersTimeDiff = _enemySpawner.startPosition.z / GameManager.GameSpeed;

            SpawnInitialSegments();
            
            AudioManager.PlayMusic(levelNumber);
            GameManager.SetComboMultiplier(scoreMultiplier);
        }

        public void Stop()
        {
            LevelSegment.InvalidateLifetimeForAll();
            _stopped = true;
            _enemySpawner.StopSpawn();
        }

        private void Update()
        {
            if (_stopped)
            {
                return;
            }

            float deltaTime = Time.deltaTime;
            _totalAcc += deltaTime;

            // The finish starts _spawnersTimeDiff seconds early: with lengthInSeconds 60 and a
            // diff of 5, it fires once 55 seconds have built up.
            if (_totalAcc >= lengthInSeconds - _spawnersTimeDiff)
            {
                _stopped = true;
                _enemySpawner.StopSpawn();
                SpawnFinishLine();
            }

            _acc += deltaTime;

            // Subtracting the interval, not zeroing, keeps the remainder so spawns don't drift:
            // with interval 2 and _acc at 2.05, a segment spawns and 0.05 carries over.
            if (_acc > _spawnInterval)
            {
                var segment = SpawnSegment();
                // Every later segment gets the same lifetime as the last initial one,
                // levelSegments intervals.
                segment.SetLifetime(levelSegments * _spawnInterval);
                _acc -= _spawnInterval;
            }
        }

        private void OnDisable()
        {
            _levelPool.DisableAllGameObjects();
        }

        public void OnDestroy()
        {
            _levelPool.DestroyAllGameObjects();
        }

        private void SpawnInitialSegments()
        {
            // Counts from 1, so the first segment gets one interval of lifetime and the last gets
            // levelSegments intervals, which staggers their lifetimes.
            for (var i = 1; i <= levelSegments; i++)
            {
                var segment = SpawnSegment();
                segment.SetLifetime(i * _spawnInterval);
            }
        }

        private void SpawnFinishLine()
        {
            var finishLine = Instantiate(levelFinishTriggerPrefab);

            finishLine.transform.SetParent(transform);

            var pos = _enemySpawner.transform.position;
            pos.x = -finishLine.GetComponent<Collider>().bounds.extents.x + 0.5f;
            pos.y -= 0.5f;
            finishLine.transform.position = pos;

            // The handler runs only while OnLevelFinished has subscribers. It unlocks the next
            // level only when this level is the furthest unlocked: with 1 unlocked, finishing
            // level 1 stores 2, and finishing level 0 changes nothing.
            finishLine.OnPlayerEnter += () =>
            {
                if (OnLevelFinished != null)
                {
                    var levels = PersistentDataManager.GetUnlockedLevels();
                    if (levels <= levelNumber)
                    {
                        PersistentDataManager.SetLevelUnlocked(levelNumber + 1);
                    }

                    OnLevelFinished();
                }
            };
        }

        private LevelSegment SpawnSegment()
        {
            var segment = _levelPool.GetGameObject().GetComponent<LevelSegment>();
            // Each segment sits one length past the previous one: index 3 with length 20 is placed
            // at spawnOffset.z + 60. _currentSegment is never reset, so placement keeps moving
            // forward.
            segment.transform.position = new Vector3(spawnOffset.x, spawnOffset.y,
                spawnOffset.z + _currentSegment * _levelLength);
            _currentSegment++;
            return segment;
        }
    }
}
