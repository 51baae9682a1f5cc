/*
 * Base class for the test classes. Each test gets its own Host, and Run passes it text commands
 * one at a time. Sea loads the sea scene and, unless play is false, clicks play and waits 0.4 s so
 * the game is running. Tests run one after another, which matters because they share statics such
 * as GameManager.Instance.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the start does, from the Menu, and drives it with the start's commands.</summary>
public abstract class Game
{
    protected readonly Host host = new Host(7);

    protected void Run(params string[] lines)
    {
        foreach (var line in lines) host.Run(line);
    }

    protected void Sea(bool play = true)
    {
        Run("scene GameSea", "wait 0.1");
        if (play) Run("click play", "wait 0.4");
    }

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    protected static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    protected static PlayerController Player => Find<PlayerController>();
    protected static GameManager Manager => GameManager.Instance;
    protected static PlayerGasInfo Tank => Find<PlayerGasInfo>();
    protected static GameObject Spawn(GameObject prefab, float x, float y)
    {
        var copy = Object.Instantiate(prefab);
        copy.transform.position = new Vector3(x, y, 0);
        return copy;
    }
}
