using System;
using System.Reflection;
using Enemy;
using Game;
using Level;
using UnityEngine;
using Utils;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Rules that no scripted session reaches, run on the stand-in in this process: a blast that sets off
/// another, pooled objects that their scene destroyed, managers that go away and a deleted save.
/// </summary>
[Collection("StandIn")]
public class InProcessTests
{
    [Fact]
    public void ABlastThatSetsOffAnotherStillHitsAllInItsRange()
    {
        Scene.Build();
        PlayerLoop.RunFrame();
        var spawner = Object.FindObjectOfType<LevelManager>().gameLevelSpawnerPrefabs[0].levelSpawnerPrefab.transform
            .Find("EnemySpawner").GetComponent<ContinuousEnemySpawner>();
        EnemyController Put(MonoBehaviour prefab, float x)
        {
            var go = Object.Instantiate(prefab.gameObject);
            go.transform.position = new Vector3(x, 0, 200);
            return go.GetComponent<EnemyController>();
        }
        // The second exploder's blast reaches the walker at 4, not the one at -2.
        var (first, second) = (Put(spawner.explodingEnemyPrefab, 0), Put(spawner.explodingEnemyPrefab, 2));
        var (left, right) = (Put(spawner.defaultEnemyPrefab, -2), Put(spawner.defaultEnemyPrefab, 4));
        first.Damage(first.transform.position, 50);
        Assert.True(second.IsDead());
        Assert.True(right.IsDead());
        Assert.True(left.IsDead());
    }

    [Fact]
    public void PoolsSkipObjectsThatTheirSceneDestroyed()
    {
        var pool = new DynamicGameObjectPool(2, new GameObject("Pooled"));
        pool.DestroyAllGameObjects();
        PlayerLoop.RunFrame();
        Assert.True(pool.GetGameObject().activeInHierarchy);
    }

    static int Listeners(string gameEvent) =>
        ((Delegate)typeof(GameManager).GetField(gameEvent, BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null))
        ?.GetInvocationList().Length ?? 0;

    [Fact]
    public void ManagersLetGoOfGameEventsWhenDisabledOrDestroyed()
    {
        var before = (Listeners("OnGameStateChanged"), Listeners("OnGameLevelChanged"));
        var managers = new GameObject("Managers", typeof(CameraManager), typeof(LevelManager));
        managers.SetActive(false);
        managers.SetActive(true);
        Assert.Equal((before.Item1 + 2, before.Item2 + 1), (Listeners("OnGameStateChanged"), Listeners("OnGameLevelChanged")));
        Object.Destroy(managers);
        PlayerLoop.RunFrame();
        Assert.Equal(before, (Listeners("OnGameStateChanged"), Listeners("OnGameLevelChanged")));
    }

    [Fact]
    public void DeletingTheSaveResetsWhatTheNextSaveWrites()
    {
        PersistentDataManager.SetCurrency(500);
        PersistentDataManager.SetEquippedWeapon(InventoryManager.WeaponType.Sniper);
        PersistentDataManager.DeletePersistentData();
        Assert.Equal(0, PersistentDataManager.GetCurrency());
        Assert.Equal(InventoryManager.WeaponType.Pistol, PersistentDataManager.GetEquippedWeapon());
    }
}
