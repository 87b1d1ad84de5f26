using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 21: the burger stall's order and the burger its handlers build. Its scene and the player's moves are
/// shared with RoundTests, whose rounds run in this stall.</summary>
public class P001Tests : GameTest
{
    /// <summary>What a stall's scene holds around its counter, started as the loading scene leaves it, on its first play
    /// (the newbie guide) or a later one: the common scene (StallKit), the walkable map, and under Screen_Bottom (UI
    /// pixels) the dish and sauce templates. P002Tests builds its counter here too.</summary>
    public static GameObject Counter(string page, bool guide)
    {
        GameObject ui = StallKit.Build();
        if (!guide) UserData.Instance.SetValue("IsNewbieGuiding_" + page, false);
        PBase.IsLoading = false;
        PathFinding map = GameObject.Find("Art").AddComponent<PathFinding>();
        map.MapOffsetX = -10f;
        map.MapOffsetZ = -15f;
        map.MapWidth = map.MapHeight = 20f;
        map.Dirty = true;
        Engine.Step();
        GameObject bottom = StallKit.Node("Screen_Bottom", ui);
        GameObject dish = Item("dishTemplate", bottom, 0f, 300f);
        StallKit.Node("container", dish);
        dish.SetActive(false);
        StallKit.Node("sauceTemplate", bottom, typeof(UISprite)).SetActive(false);
        return bottom;
    }

    /// <summary>The P001 scene: two breads, eight foods on their desk places and their mask, four sauces, the trash.</summary>
    public static P001Scene Start(bool guide)
    {
        GameObject bottom = Counter("P001", guide);
        for (int i = 1; i <= 2; i++) Item("bread" + i, bottom, -700f, 100f + i * 200f);
        for (int i = 1; i <= 8; i++) Item("food00" + i, StallKit.Node("deskFood00" + i, bottom), -500f + i * 120f, 700f);
        for (int i = 1; i <= 4; i++) Item("sauce00" + i, bottom, -700f + i * 200f, 1000f);
        StallKit.Node("deskFood_gray", bottom, typeof(UISprite));
        GameObject trash = StallKit.Node("Trash", bottom);
        trash.transform.localPosition = new Vector3(800f, 200f, 0f);
        foreach (string part in new[] { "front", "back" }) StallKit.Node(part, trash, typeof(UISprite));
        StallKit.Node("point", trash);
        trash.AddComponent<Trash>();
        return StallKit.Start<P001Scene>();
    }

    /// <summary>Something the player drags, at x, y.</summary>
    public static GameObject Item(string name, GameObject parent, float x, float y)
    {
        GameObject go = StallKit.Node(name, parent, typeof(UISprite), typeof(BoxCollider), typeof(DragItem));
        go.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>The frame loop in coarse steps: the rounds' guests walk, queue and eat over many seconds.</summary>
    public static void Wait(float seconds)
    {
        Engine.Run(seconds, 0.1f);
    }

    /// <summary>Where the object is on the screen (a UI object by the UI camera, a 3D one by the main camera).</summary>
    public static Vector3 On(GameObject go)
    {
        Camera cam = NGUITools.FindInParents<UIRoot>(go.transform) != null ? UICamera.mainCamera : Camera.main;
        return cam.WorldToScreenPoint(go.transform.position);
    }

    /// <summary>The player's drag, as NGUI sends it: press, move onto the screen point, move on a little there (the
    /// scene's OnMoving looks where the object is), let go.</summary>
    public static void Drag(GameObject go, Vector3 screen)
    {
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = On(go) };
        go.SendMessage("OnPress", true);
        go.SendMessage("OnDragStart");
        Vector3 delta = screen - On(go);
        UICamera.currentTouch.pos = screen;
        go.SendMessage("OnDrag", new Vector2(delta.x, delta.y));
        go.SendMessage("OnDrag", Vector2.one);
        go.SendMessage("OnDragEnd");
        go.SendMessage("OnPress", false);
        Wait(0.5f);
    }

    /// <summary>Runs the round until a guest waits at the counter with its order shown.</summary>
    public static Guest Ready()
    {
        for (int i = 0; i < 60; i++)
        {
            Guest g = Object.FindObjectsOfType<Guest>().FirstOrDefault(x => x.IsReadyEatFood);
            if (g != null) return g;
            Wait(0.5f);
        }
        throw new Xunit.Sdk.XunitException("no guest came to the counter");
    }

    /// <summary>The order the guest's tips show: the sprites the scene put in the bubble.</summary>
    public static string[] Order(Guest g)
    {
        RecipeTips tips = Object.FindObjectsOfType<RecipeTips>().Single(t => t.TargetGuest == g);
        return tips.GetComponentsInChildren<UISprite>().Select(s => s.spriteName).ToArray();
    }

    public static GameObject Dish { get { return GameObject.Find("dishTemplate(Clone)"); } }

    /// <summary>The player's burger: the bottom bread, the foods and sauce named, the top bread.</summary>
    public static void Make(params string[] fillings)
    {
        Drag(GameObject.Find("bread1"), On(Dish));
        foreach (string key in fillings)
        {
            Drag(GameObject.Find(key), On(Dish));
            if (key.StartsWith("sauce")) Wait(2f);
        }
        Drag(GameObject.Find("bread2"), On(Dish));
    }

    /// <summary>Makes what the guest's tips show (or the fillings given) between the breads and drags the dish to the
    /// guest's mouth; then the guest eats and the next dish comes.</summary>
    public static void Serve(Guest g, params string[] fillings)
    {
        string[] order = Order(g);
        Make(fillings.Length > 0 ? fillings : order.Skip(1).Take(order.Length - 2).ToArray());
        Drag(Dish, On(g.MouthLocation));
        Wait(1.5f);
    }

    [Fact]
    public void TheBurgerMadeAsTheTipsShowIsEaten()
    {
        Start(false);
        Guest guest = Ready();
        string[] order = Order(guest);

        Serve(guest);
        Wait(1.5f);   // the guest pays

        Assert.Equal("bread001", order.First());
        Assert.Equal("bread002", order.Last());
        Assert.Equal(Paid(guest), (int)UserData.Instance.GetValue("TorvilorGold", 0));
    }

    /// <summary>What a served guest pays: GuestRewards (2 here), five times over for the rich cat.</summary>
    public static int Paid(Guest g)
    {
        return g.Type == EntityType.Tuhao ? 10 : 2;
    }

    [Fact]
    public void TheGuideOrdersFood002AndServingItEndsTheGuide()
    {
        Start(true);
        Wait(7f);   // the host's talk, then the guide
        Guest guest = Ready();

        Assert.Equal(new[] { "bread001", "food002", "bread002" }, Order(guest));
        Serve(guest);
        Wait(1.5f);   // the guest pays

        Assert.Equal(Paid(guest), (int)UserData.Instance.GetValue("TorvilorGold", 0));
        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P001", true));
    }
}
