using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 23: the juice stall. The order a guest shows and the glass the player makes must match.</summary>
public class P003Tests : GameTest
{
    private static P003Scene Start(bool newbie)
    {
        GameObject ui = StallPlay.Build("P003", newbie);
        for (int i = 1; i <= 8; i++) StallPlay.Sprite("fruit00" + i, ui, "fruit00" + i, -900 + i * 80, -600);
        for (int i = 1; i <= 6; i++) StallPlay.Sprite("dressUp00" + i, ui, "dressUp00" + i + "_01", 400 + i * 80, -600);
        GameObject juicer = StallKit.Node("juicer", ui);
        juicer.transform.localPosition = new Vector3(-600f, 200f, 0f);
        StallPlay.Sprite("switch", juicer, "juicerButton", 150, 0);
        StallKit.Node("cap", juicer);
        StallKit.Node<SkeletonAnimation>("juice", juicer);
        StallKit.Node("cappoint", juicer).transform.localPosition = new Vector3(0f, 150f, 0f);
        StallKit.Node("fruitPutPoint", juicer).transform.localPosition = new Vector3(0f, 200f, 0f);
        StallPlay.Sprite("fruit", juicer, "fruit001", 0, 50);
        StallKit.Node("ParticlePosition", juicer);
        GameObject template = StallKit.Node("glassTemplate", StallKit.Node("Screen_Bottom", ui), typeof(UISprite));
        template.transform.localPosition = new Vector3(-600f, -100f, 0f);
        StallKit.Node<UISprite>("liquid", template);
        StallKit.Node<UISprite>("dress", template);
        StallKit.Node("effectpoint", template);
        template.SetActive(false);
        StallKit.Node("glassposition", ui).transform.localPosition = new Vector3(400f, 0f, 0f);
        return StallKit.Start<P003Scene>();
    }

    private static P003Machine Juicer { get { return GameObject.Find("juicer").GetComponent<P003Machine>(); } }

    private static P003Glass Glass { get { return Object.FindObjectsOfType<P003Glass>().Single(); } }

    // The player's part: a fruit into the juicer, then the switch; the scene pours it into a placed glass.
    private static void Juice(string fruit)
    {
        StallPlay.DragTo(GameObject.Find(fruit), Juicer.PositionSign.transform.position);
        Engine.Run(1.5f);
        StallPlay.Click(Juicer.SwitchButton.gameObject);
        Engine.Run(3.5f);
    }

    private static void Top(string dress)
    {
        StallPlay.DragTo(GameObject.Find(dress), Glass.transform.position);
        Engine.Run(1f);
    }

    [Fact]
    public void GlassMadeAsTheGuestOrderedIsEatenAndPaid()
    {
        Start(false);
        Guest guest = StallPlay.WaitForGuest();
        string[] order = StallPlay.Order(guest);
        string liquid = order.Single(s => s.StartsWith("glass001_0"));
        string dress = order.Single(s => s.StartsWith("dressUp"));

        Juice("fruit00" + liquid[liquid.Length - 1]);
        Top(dress.Substring(0, dress.Length - 3));
        StallPlay.DragTo(Glass.gameObject, StallPlay.Mouth(guest));
        Engine.Run(5f);

        Assert.True(StallPlay.Gold() > 0);
        Assert.False(Glass.IsPourWater || Glass.IsPutDress);
    }

    [Fact]
    public void GuideOrdersTheFirstJuiceAndToppingAndEndsWhenServed()
    {
        P003Scene scene = Start(true);
        GameObject content;
        float scale;
        Recipe order;
        scene.ShowRecipe(out content, out scale, out order);
        Recipe expected = new Recipe();
        expected.Add("dressUp001_01");
        expected.Add("glass001_01");
        Assert.True(order == expected);

        Guest guest = StallPlay.WaitForGuest();
        Juice("fruit001");
        Top("dressUp001");
        Assert.True(Glass.CalcRecipe() == order);
        StallPlay.DragTo(Glass.gameObject, StallPlay.Mouth(guest));
        Engine.Run(1f);

        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P003", true));
    }

    [Fact]
    public void ToppingGoesOnlyOnAPouredGlassAndOnlyAFullGlassIsServed()
    {
        Start(false);
        Guest guest = StallPlay.WaitForGuest();
        Top("dressUp002");
        Assert.False(Glass.IsPutDress);

        Juice("fruit004");
        StallPlay.DragTo(Glass.gameObject, StallPlay.Mouth(guest));
        Engine.Run(1f);

        Assert.True(guest.IsReadyEatFood);
        Assert.Equal("glass001_04", Glass.Liquid.spriteName);
        Assert.False(Glass.IsPutDress);
    }

    [Fact]
    public void OneFruitAtATimeAndTheJuiceWaitsForTheNextGlass()
    {
        Start(false);
        Guest guest = StallPlay.WaitForGuest();
        Juice("fruit001");
        StallPlay.DragTo(GameObject.Find("fruit006"), Juicer.PositionSign.transform.position);
        StallPlay.DragTo(GameObject.Find("fruit007"), Juicer.PositionSign.transform.position);
        Assert.Equal("fruit006", Juicer.FruitName);
        Engine.Run(1.5f);
        StallPlay.DragTo(GameObject.Find("fruit005"), Juicer.PositionSign.transform.position);
        Engine.Run(1.5f);
        StallPlay.Click(Juicer.SwitchButton.gameObject);
        Engine.Run(3.5f);

        // The first glass holds its juice; the second juice waits in the juicer.
        Assert.Equal(P003MachineState.Completed, Juicer.State);
        Assert.Equal("glass001_01", Glass.Liquid.spriteName);

        Top("dressUp003");
        StallPlay.DragTo(Glass.gameObject, StallPlay.Mouth(guest));
        Engine.Run(4f);

        Assert.True(Glass.IsPourWater);
        Assert.Equal("glass001_05", Glass.Liquid.spriteName);
        Assert.Equal(P003MachineState.Idle, Juicer.State);
    }
}

/// <summary>What the stall tests share: the stall around the scene script, the guests' grid, touches and drags.</summary>
public static class StallPlay
{
    public static GameObject Build(string page, bool newbie)
    {
        GameObject ui = StallKit.Build();
        UserData.Instance.SetValue("IsNewbieGuiding_" + page, newbie);
        // The grid the guests walk on, as the stall's Art holds it, around the house points and queues.
        PathFinding grid = GameObject.Find("Art").AddComponent<PathFinding>();
        grid.MapOffsetX = -25f;
        grid.MapOffsetZ = -25f;
        grid.Dirty = true;
        Engine.Step();
        return ui;
    }

    public static UISprite Sprite(string name, GameObject parent, string sprite, float x, float y)
    {
        UISprite s = StallKit.Node<UISprite>(name, parent);
        s.spriteName = sprite;
        s.transform.localPosition = new Vector3(x, y, 0f);
        return s;
    }

    public static Guest WaitForGuest()
    {
        for (int i = 0; i < 600; i++)
        {
            Engine.Step(0.05f);
            Guest guest = Object.FindObjectsOfType<Guest>().FirstOrDefault(g => g.IsReadyEatFood);
            if (guest != null) return guest;
        }
        throw new Xunit.Sdk.XunitException("no guest came to order");
    }

    /// <summary>The order as the guest's tip shows it: its sprites and labels.</summary>
    public static string[] Order(Guest guest)
    {
        RecipeTips tips = Object.FindObjectsOfType<RecipeTips>().Single(t => t.TargetGuest == guest);
        GameObject box = tips.transform.Find("location").gameObject;
        return box.GetComponentsInChildren<UISprite>().Select(s => s.spriteName)
            .Concat(box.GetComponentsInChildren<UILabel>().Select(l => l.text)).ToArray();
    }

    /// <summary>Where the guest's mouth is seen on the UI.</summary>
    public static Vector3 Mouth(Guest guest)
    {
        return UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(guest.MouthLocation.transform.position));
    }

    public static int Gold()
    {
        return (int)UserData.Instance.GetValue("TorvilorGold", 0);
    }

    private static Vector2 Screen(Vector3 world)
    {
        return UICamera.mainCamera.WorldToScreenPoint(world);
    }

    public static void Press(GameObject go, bool pressed)
    {
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = Screen(go.transform.position) };
        go.SendMessage("OnPress", pressed);
    }

    public static void Click(GameObject go)
    {
        Press(go, true);
        Press(go, false);
    }

    /// <summary>Touch, drag to the target (UI world point), one more move there, lift.</summary>
    public static void DragTo(GameObject go, Vector3 target)
    {
        Press(go, true);
        go.SendMessage("OnDragStart");
        Vector2 delta = (Screen(target) - Screen(go.transform.position)) / NGUITools.FindInParents<UIRoot>(go).pixelSizeAdjustment;
        go.SendMessage("OnDrag", delta);
        go.SendMessage("OnDrag", Vector2.zero);
        go.SendMessage("OnDragEnd");
        Press(go, false);
    }
}
