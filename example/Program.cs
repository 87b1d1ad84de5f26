// The start: Unity would load the first scene, whose script is ApplicationScene. This does the engine's part and no more:
// it creates the GameObject, adds ApplicationScene, runs the frame loop for a few simulated seconds and prints what happened.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        new GameObject("ApplicationScene").AddComponent<ApplicationScene>();
        Engine.Run(5f);
        Console.WriteLine("Level loaded last: " + Application.loadedLevelName);
    }
}
