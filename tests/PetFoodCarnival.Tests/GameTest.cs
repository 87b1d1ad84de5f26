using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts with a fresh engine and its own saved data under a temporary folder.</summary>
public abstract class GameTest : IDisposable
{
    private readonly string mDataPath;

    protected GameTest()
    {
        Engine.Reset();
        mDataPath = Path.Combine(Path.GetTempPath(), "pfc-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = mDataPath;
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(mDataPath, true);
    }

    /// <summary>What the game and the stand-ins print while the action runs.</summary>
    protected static string Output(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }
}
