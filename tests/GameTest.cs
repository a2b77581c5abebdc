using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the start's scene afresh, on an empty save, a fixed random seed and the game's
/// first settings, and records what the game reports.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> reports = new List<string>();

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        Screen.SetResolution(720, 1280, true);
        GameState.currentBallId = 1;
        GameState.currentCharacter = 1;
        GameState.currentGameState = gameState.NormalGame;
        Application.logMessageReceived += Record;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
    }

    private void Record(string message, string stackTrace, LogType type)
    {
        reports.Add(message);
    }

    /// <summary>Loads the scene and runs its first second.</summary>
    protected static GameScene Start(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        GameScene scene = GameScene.Build();
        scene.Run(1);
        return scene;
    }

    protected List<string> Sounds(string clip)
    {
        return reports.Where(r => r.StartsWith("Audio: Sfx/" + clip)).ToList();
    }

    protected static int Layer(string name)
    {
        return LayerMask.NameToLayer(name);
    }
}
