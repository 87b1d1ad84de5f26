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
        // Reset both here and in Dispose, so a failing test leaves nothing for the next one.
        Engine.Reset();
        // A new folder per test keeps saved data from carrying over; Dispose deletes it with its
        // contents.
        mDataPath = Path.Combine(Path.GetTempPath(), "pfc-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = mDataPath;
        // A fixed seed makes guests and their orders repeat from run to run; a test may reseed.
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(mDataPath, true);
    }

    /// <summary>The UI Root with its UI camera, as each scene holds it.</summary>
    protected static GameObject CreateUIRoot()
    {
        GameObject root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        GameObject camera = new GameObject("Camera");
        camera.transform.parent = root.transform;
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        return root;
    }

    /// <summary>The scene's 3D camera.</summary>
    protected static Camera CreateMainCamera()
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographicSize = 5f;
        return camera;
    }

    /// <summary>What the game and the stand-ins print while the action runs.</summary>
    protected static string Output(Action action)
    {
        // Console.Out is restored in finally, even when the action throws, so later tests do not
        // print into this writer.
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

    protected static void Near(Vector3 expected, Vector3 actual)
    {
        // Positions match within 1e-3 world units.
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
    }
}
