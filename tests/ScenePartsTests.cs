using Level;
using Player;
using UnityEngine;
using Utils;
using Xunit;
using LevelPart = Level.Level;

/// <summary>Job 19: parts for other scenes, placed on the stand-in since the example has no use for them.</summary>
[Collection("StandIn")]
public class ScenePartsTests
{
    static GameObject Body(string name, float x, float z, params System.Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = new Vector3(x, 0, z);
        go.AddComponent<BoxCollider>();
        foreach (var c in components)
            go.AddComponent(c);
        return go;
    }

    static void Run(float seconds, params GameObject[] objects)
    {
        foreach (var go in objects)
            go.SetActive(true);
        for (var i = 0; i < seconds * 60; i++)
            PlayerLoop.RunFrame();
    }

    [Fact]
    public void LevelRelaysTheRunnerEnteringItsFinishTrigger()
    {
        var finish = Body("Finish", 0, 0, typeof(LevelFinishTrigger));
        finish.GetComponent<BoxCollider>().isTrigger = true;
        var level = new GameObject("Level").AddComponent<LevelPart>();
        level.gameObject.SetActive(false);
        level.levelFinishTrigger = finish.GetComponent<LevelFinishTrigger>();
        var entered = 0;
        level.OnPlayerEnterLevelFinishTrigger += () => entered++;
        var runner = Body("Runner", 0, -3, typeof(Rigidbody), typeof(PlayerController));
        var crate = Body("Crate", 0, 3, typeof(Rigidbody));
        runner.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
        crate.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -5);
        Run(0.3f, finish, level.gameObject, runner, crate);
        Assert.Equal(0, entered);
        Run(1, runner);
        Assert.Equal(1, entered);
    }

    [Fact]
    public void GameObjectTriggerFiresOnlyForItsObject()
    {
        var gate = Body("Gate", 100, 0, typeof(GameObjectTrigger));
        var mover = Body("Mover", 100, -3, typeof(Rigidbody));
        var stranger = Body("Stranger", 100, 3, typeof(Rigidbody));
        var trigger = gate.GetComponent<GameObjectTrigger>();
        trigger.GameObject = mover;
        var fired = 0;
        trigger.OnTrigger.AddListener(() => fired++);
        mover.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
        stranger.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -5);
        Run(1, gate, mover, stranger);
        Assert.Equal(1, fired);
    }
}
