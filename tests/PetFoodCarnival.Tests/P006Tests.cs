using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the P006 and P007 stall tests share: the counter's items, the player's touches, the guest and the tips.</summary>
public abstract class CounterTest : GameTest
{
    protected GameObject Ui;

    /// <summary>The common scene, the stall (IAP-locked) played free by video, the guide on or off.</summary>
    protected void Build(string page, bool guide)
    {
        Ui = StallKit.Build();
        UserData.Instance.SetValue("House:" + page + "_video_done", true);
        UserData.Instance.SetValue("IsNewbieGuiding_" + page, guide);
        // The walkable map the scene's Art holds: 20 m square around the counter's queue points.
        PathFinding map = GameObject.Find("Art").AddComponent<PathFinding>();
        map.MapOffsetX = -10f;
        map.MapOffsetZ = -15f;
        map.MapWidth = map.MapHeight = 20f;
        map.Dirty = true;
        Engine.Step();
        GameObject trash = StallKit.Node("Trash", Ui);
        trash.transform.localPosition = new Vector3(900f, -600f, 0f);
        StallKit.Node("front", trash, typeof(UISprite));
        StallKit.Node("back", trash, typeof(UISprite));
        StallKit.Node("point", trash);
        trash.AddComponent<Trash>();
    }

    /// <summary>A place or an ingredient on the counter (UI pixels), its sprite named as the object.</summary>
    protected GameObject Put(string name, float x, float y, bool drag = true)
    {
        GameObject go = StallKit.Node(name, Ui, typeof(UISprite));
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.GetComponent<UISprite>().spriteName = name;
        if (drag)
        {
            DragItem item = go.AddComponent<DragItem>();
            item.TouchSpriteName = item.GobackSpriteName = name;
        }
        return go;
    }

    /// <summary>The player presses the object, drags it to the world point (as the UI camera sees it; the scene's OnMoving
    /// checks where it is on each move) and lets go.</summary>
    protected static void Drag(GameObject go, Vector3 to)
    {
        Camera ui = UICamera.mainCamera;
        Vector2 end = ui.WorldToScreenPoint(to);
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = ui.WorldToScreenPoint(go.transform.position) };
        go.SendMessage("OnPress", true);
        Engine.Run(0.2f);
        UICamera.currentTouch.pos = end;
        go.SendMessage("OnDrag", end - (Vector2)ui.WorldToScreenPoint(go.transform.position));
        go.SendMessage("OnDrag", new Vector2(1f, 0f));
        go.SendMessage("OnPress", false);
    }

    /// <summary>Runs the stall until a guest waits at the counter with the order shown.</summary>
    protected static Guest ReadyGuest()
    {
        for (int i = 0; i < 600; i++)
        {
            Guest guest = Object.FindObjectsOfType<Guest>().FirstOrDefault(g => g.IsReadyEatFood);
            if (guest != null)
            {
                Engine.Run(0.5f);
                return guest;
            }
            Engine.Run(0.1f);
        }
        throw new Xunit.Sdk.XunitException("no guest came to the counter");
    }

    /// <summary>The sprites of the order the guest's tips show.</summary>
    protected static string[] Shown(Guest guest)
    {
        RecipeTips tips = Object.FindObjectsOfType<RecipeTips>().Single(t => t.TargetGuest == guest);
        return tips.GetComponentsInChildren<UISprite>().Select(s => s.spriteName).ToArray();
    }

    /// <summary>The guest's mouth where the UI camera sees it.</summary>
    protected static Vector3 Mouth(Guest guest)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(guest.MouthLocation.transform.position);
        screen.z = 0f;
        return UICamera.mainCamera.ScreenToWorldPoint(screen);
    }
}

/// <summary>Job 26: the ice cream stall, P006Scene.</summary>
public class P006Tests : CounterTest
{
    private P006Scene Open(bool guide)
    {
        Build("P006", guide);
        for (int i = 1; i <= 3; i++) Put("cone" + i, -900f + i * 100f, -650f);
        for (int i = 1; i <= 2; i++) Put("conePositionSign" + i, -600f + i * 400f, -250f, false);
        for (int i = 1; i <= 6; i++) Put("cream00" + i, -400f + i * 100f, -650f);
        for (int i = 1; i <= 4; i++) Put("seasoning_placed_00" + i, 300f + i * 100f, -450f);
        return StallKit.Start<P006Scene>();
    }

    private static GameObject Place(int i)
    {
        return GameObject.Find("conePositionSign" + i);
    }

    // An empty cone dragged onto the place: the scene's cone, once it has settled there.
    private static P006Cone Cone(int place)
    {
        Drag(GameObject.Find("cone1"), Place(place).transform.position);
        Engine.Run(0.5f);
        return Place(place).GetComponentInChildren<P006Cone>();
    }

    private static void Top(P006Cone cone, string item)
    {
        Drag(GameObject.Find(item), cone.GetTopGameObject().transform.position);
        Engine.Run(2.5f);
    }

    [Fact]
    public void ConeBuiltAsTheTipsShowIsEaten()
    {
        Open(guide: false);
        Guest guest = ReadyGuest();
        string[] order = Shown(guest);

        P006Cone cone = Cone(2);
        foreach (string item in order.Skip(1)) Top(cone, item);
        Drag(cone.gameObject, Mouth(guest));
        Engine.Run(0.5f);

        Assert.Equal("cone001", order[0]);
        Assert.Equal("Eatting", cone.name);
        Assert.Equal(PlayerState.Eat, guest.CurrentState);
    }

    [Fact]
    public void GuideOrdersOneScoopMadeOnTheFirstPlace()
    {
        Open(guide: true);
        Guest guest = ReadyGuest();

        Drag(GameObject.Find("cone1"), Place(2).transform.position);
        Engine.Run(0.5f);
        Assert.Equal(0, Place(2).transform.childCount);
        P006Cone cone = Cone(1);
        Top(cone, "cream003");
        Drag(cone.gameObject, Mouth(guest));
        Engine.Run(0.5f);

        Assert.Equal(new[] { "cone001", "cream003" }, Shown(guest));
        Assert.Equal(PlayerState.Eat, guest.CurrentState);
        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P006", true));
    }

    [Fact]
    public void EveryOrderIsAConeThePlayerCanBuildAndTheTipsShowIt()
    {
        P006Scene scene = Open(guide: false);
        for (int i = 0; i < 60; i++)
        {
            GameObject content;
            float scale;
            Recipe recipe;
            scene.ShowRecipe(out content, out scale, out recipe);
            Recipe shown = new Recipe();
            foreach (UISprite s in content.GetComponentsInChildren<UISprite>().Skip(1)) shown.Add(s.spriteName, 1);

            Assert.True(shown == recipe);
            Assert.InRange(recipe.QueryTypeQuantity("cream00"), 1, 3);
            Assert.InRange(recipe.QueryTypeQuantity("seasoning_placed_00"), 0, 1);
            Assert.All(recipe.Values.Keys, key => Assert.NotNull(GameObject.Find(key)));
        }
    }

    [Fact]
    public void PlaceHoldsOneConeMissedScoopGoesBackAndOnlyAFilledConeGoesToTheTrash()
    {
        Open(guide: false);
        P006Cone filled = Cone(1);
        Drag(GameObject.Find("cone2"), Place(1).transform.position);
        Engine.Run(0.5f);
        Assert.Equal(1, Place(1).transform.childCount);
        P006Cone empty = Cone(2);

        Drag(GameObject.Find("cream001"), new Vector3(0f, 0.5f, 0f));
        Engine.Run(2.5f);
        Assert.True(filled.CalcRecipe() == new Recipe());
        Top(filled, "cream002");
        Vector3 trash = GameObject.Find("Trash/point").transform.position;
        Drag(empty.gameObject, trash);
        Drag(filled.gameObject, trash);
        Engine.Run(1f);

        Assert.False(filled);
        Assert.Equal(0, Place(1).transform.childCount);
        Assert.Same(empty, Place(2).GetComponentInChildren<P006Cone>());
        Assert.Equal(Vector3.zero, empty.transform.localPosition);
    }
}
