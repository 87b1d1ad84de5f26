using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PathTests : GameTest
{
    // The scene's "Art" node with a BoxCollider obstacle; PBase adds PathFinding to it (10 x 10 tiles of 5 m from 0,0).
    private static GameObject Box(GameObject parent, Vector3 center, Vector3 size)
    {
        GameObject go = new GameObject("box");
        go.transform.parent = parent.transform;
        go.transform.position = center;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    [Fact]
    public void WalkersGoAroundAWallByTheShortestWay()
    {
        GameObject art = new GameObject("Art");
        Box(art, new Vector3(27.5f, 0f, 17.5f), new Vector3(2f, 1f, 33f)); // tiles w = 5, h = 0..6
        PathFinding path = art.AddComponent<PathFinding>();

        // Start (2, 2) lies in tile (0, 0) and the end (47, 3) in tile (9, 0). Points are tile
        // centres, hence 2.5 and 47.5.
        Vector3[] points = path.FindPath(new Vector3(2f, 0f, 2f), new Vector3(47f, 0f, 3f));

        Assert.Equal(new Vector3(2.5f, 0f, 2.5f), points[0]);
        Assert.Equal(new Vector3(47.5f, 0f, 2.5f), points[points.Length - 1]);
        float length = 0f;
        for (int i = 1; i < points.Length; i++)
        {
            Vector3 step = points[i] - points[i - 1];
            Assert.True(step.x == 0f || step.z == 0f);   // corners only: each leg goes straight along a row or a column
            if (i > 1)
            {
                // No two legs in a row point the same way, so a straight run is one leg, not one
                // point per tile.
                Assert.NotEqual((points[i - 1] - points[i - 2]).normalized, step.normalized);
            }
            // Samples along each leg must all fall on free tiles, so no leg cuts through the wall.
            for (float t = 0f; t <= 1f; t += 0.1f)
            {
                Assert.Equal(0, path.FindTile(points[i - 1] + step * t).Occupied);
            }
            length += step.magnitude;
        }
        Assert.Equal((9 + 7 + 7) * 5f, length);   // across, up past the wall's end (h = 7) and back down
    }

    [Fact]
    public void OnlyActiveEnabledCollidersBlockAndAnEnclosedTileHasNoPath()
    {
        GameObject art = new GameObject("Art");
        // The second box is a child of the first; both still block their tiles.
        Box(Box(art, new Vector3(12.5f, 0f, 12.5f), Vector3.one), new Vector3(22.5f, 0f, 22.5f), Vector3.one);
        Box(art, new Vector3(32.5f, 0f, 32.5f), Vector3.one).SetActive(false);
        Box(art, new Vector3(42.5f, 0f, 42.5f), Vector3.one).GetComponent<BoxCollider>().enabled = false;
        foreach (Vector3 wall in new[] { new Vector3(2.5f, 0f, 7.5f), new Vector3(7.5f, 0f, 2.5f) })
        {
            Box(art, wall, Vector3.one);   // shuts the corner tile (0, 0) in
        }
        PathFinding path = art.AddComponent<PathFinding>();

        List<Vector3> free = path.FindFreeTiles();

        // 100 tiles less the two nested boxes and the two walls. The shut-in tile (0, 0) still
        // counts as free.
        Assert.Equal(100 - 4, free.Count);
        Assert.DoesNotContain(new Vector3(12.5f, 0f, 12.5f), free);
        Assert.DoesNotContain(new Vector3(22.5f, 0f, 22.5f), free);
        Assert.Contains(new Vector3(32.5f, 0f, 32.5f), free);
        Assert.Contains(new Vector3(42.5f, 0f, 42.5f), free);
        // Tile (0, 0) is free but unreachable, so no path leads to it.
        Assert.Empty(path.FindPath(new Vector3(40f, 0f, 40f), new Vector3(2f, 0f, 2f)));
        // Start and end share tile (8, 8): the path is empty, not a single point.
        Assert.Empty(path.FindPath(new Vector3(40f, 0f, 40f), new Vector3(41f, 0f, 41f)));
        Assert.Empty(path.FindPath(new Vector3(40f, 0f, 40f), new Vector3(52f, 0f, 42f)));   // off the map, not in the next row
    }

    /// <summary>
    /// Logs each hook; an entry reads "name&lt;previous stage".
    /// </summary>
    private class Probe : Stage
    {
        public List<string> Log;
        public System.Action<Stage> Tick;
        public override void OnEnter() { Log.Add(Name + "<" + LastStage); }
        public override void OnExit() { Log.Add("exit " + Name); }
        public override void OnPause() { Log.Add("pause"); }
        public override void OnResume() { Log.Add("resume"); }
        public override void OnUpdate() { if (Tick != null) Tick(this); }
    }

    [Fact]
    public void StagesSwitchOnTheNextFrameAndHoldWhilePaused()
    {
        List<string> log = new List<string>();
        StagePerformer performer = new StagePerformer();
        // As Rambler's idle and jump: idle a while, then jump; the jump goes back to the stage it came from.
        Stage idle = performer.Add("Idle", new Probe { Log = log, Tick = s => { if (s.TickTime > 0.25f) s.Performer.SetNextStage("Jump"); } });
        performer.Add("Jump", new Probe { Log = log, Tick = s => s.Performer.SetNextStage(s.LastStage) });
        System.Action<int> frames = n => { for (int i = 0; i < n; i++) { Engine.Step(0.1f); performer.Update(); } };   // Player.Tick

        performer.SetNextStage("Idle");
        // SetNextStage only queues; the stage changes on the next Update.
        Assert.Equal("None", performer.GetCurStage());
        frames(7);
        // Jump lasts one update, then returns to its LastStage.
        Assert.Equal(new[] { "Idle<None", "exit Idle", "Jump<Idle", "exit Jump", "Idle<Jump" }, log);

        performer.Pause();
        // The second Pause and the second Resume add nothing to the log, as GetRange below shows.
        performer.Pause();
        performer.SetNextStage("Jump");
        frames(3);
        performer.SetNextStage("Idle");   // the stage it is in: no new start
        performer.Resume();
        performer.Resume();
        // Idle's TickTime does not grow while paused.
        Assert.Equal(0f, idle.TickTime);
        Assert.Equal(new[] { "pause", "resume" }, log.GetRange(5, 2));
        // The Jump queued during the pause is taken on the first frame after Resume.
        frames(1);
        Assert.Equal("Jump<Idle", log[log.Count - 1]);

        // "None" switches at once, without waiting for a frame.
        performer.SetNextStage("None");
        Assert.Equal("exit Jump", log[log.Count - 1]);
        Assert.Equal("None", performer.GetCurStage());

        performer.SetNextStage("Idle");
        performer.Clear();   // the stages dropped before the next frame takes the queued one
        frames(1);
        Assert.Equal("None", performer.GetCurStage());
    }
}
