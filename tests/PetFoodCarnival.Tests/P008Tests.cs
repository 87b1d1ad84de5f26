using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the P008 and P009 tests share: the stall around the scene, the counter's parts, the player's drags.</summary>
public static class SweetStall
{
    /// <summary>The common scene with the guests' map and the trash; returns the scene's Screen_Bottom.</summary>
    public static GameObject Build(string page, bool guide)
    {
        GameObject ui = StallKit.Build(page, guide);
        StallKit.Trash(ui, 900f, 300f);
        return StallKit.Node("Screen_Bottom", ui);
    }

    /// <summary>A hidden object the scene copies (what goes into the dish, the dish, the pan), with a container if asked.</summary>
    public static GameObject Hidden(string name, GameObject parent, float x = 0f, float y = 0f, bool container = false, params Type[] types)
    {
        // With no types given, the object gets a UISprite only.
        GameObject go = StallKit.Node(name, parent, types.Length == 0 ? new[] { typeof(UISprite) } : types);
        go.transform.localPosition = new Vector3(x, y, 0f);
        if (container) StallKit.Node("container", go);
        // Hidden, so the scene's copies are the only visible ones, named with "(Clone)".
        go.SetActive(false);
        return go;
    }

    public static void Drag(string item, GameObject target, float wait)
    {
        StallKit.Drag(GameObject.Find(item), target.transform.position);
        Engine.Run(wait);
    }
}

/// <summary>The chocolate stall, P008Scene: a mould in the dish, chocolate melted in the pan and poured, a seasoning.</summary>
public class P008Tests : GameTest
{
    private static P008Scene Open(bool guide)
    {
        GameObject bottom = SweetStall.Build("P008", guide);
        UserData.Instance.SetValue("House:P008_video_done", true);   // played free by video: no MiniStore
        SweetStall.Hidden("dish", bottom, 0f, -200f, true, typeof(UISprite), typeof(BoxCollider), typeof(DragObject));
        GameObject pan = SweetStall.Hidden("pan", bottom, -500f, -200f, true, typeof(SkeletonAnimation), typeof(RenderQueueAdjust), typeof(BoxCollider), typeof(DragItem));
        // The touch sprites are what the bars show while dragged; B is the one Make uses for
        // white.
        StallKit.Item("SmallChocolateA", bottom, -900f, -600f).GetComponent<DragItem>().TouchSpriteName = "chocolateA002";
        StallKit.Item("SmallChocolateB", bottom, -750f, -600f).GetComponent<DragItem>().TouchSpriteName = "chocolateB002";
        GameObject seasoning = StallKit.Node("seasoning", bottom);
        StallKit.Node("Pos", seasoning);
        GameObject moulds = StallKit.Node("mouldmove", bottom);
        GameObject chocolate = StallKit.Node("chocolate", bottom);
        GameObject seasoned = StallKit.Node("seasoning_02", bottom);
        for (int i = 1; i <= 6; i++)
        {
            // Each mould carries a "01_f" sprite child.
            StallKit.Node<UISprite>("01_f", StallKit.Item("0" + i, moulds, -500f + i * 110f, -650f));
            // Each mould has three chocolate sprites the scene can show: plain, "_b" and "_w".
            foreach (string suffix in new[] { "", "_b", "_w" }) SweetStall.Hidden("0" + i + suffix, chocolate);
            // Only four seasonings against six moulds.
            if (i > 4) continue;
            StallKit.Item("0" + i, seasoning, 300f + i * 120f, -600f);
            SweetStall.Hidden("0" + i, seasoned);
        }
        StallKit.Node<UILabel>("nothing", bottom);
        // The scene holds the pan it copies (serialized fields, set before the scene's Start builds the counter).
        P008Scene scene = new GameObject("PBase").AddComponent<P008Scene>();
        scene.pan = pan;
        scene.mPan = pan.GetComponent<DragItem>();
        Engine.Step();
        // The extra half second lets the scene copy the dish and the pan before tests look them
        // up.
        Engine.Run(0.5f);
        return scene;
    }

    private static GameObject Dish { get { return GameObject.Find("dish(Clone)"); } }
    private static GameObject Pan { get { return GameObject.Find("pan(Clone)"); } }

    // The player's chocolate: the mould in the dish, the chocolate melted in the pan, poured, then the seasoning.
    private static void Make(char mould, bool white, char seasoning)
    {
        SweetStall.Drag("mouldmove/0" + mould, Dish, 0.5f);
        SweetStall.Drag(white ? "SmallChocolateB" : "SmallChocolateA", Pan, 1.5f);
        StallKit.Drag(Pan, Dish.transform.position);
        Engine.Run(5f);
        SweetStall.Drag("seasoning/0" + seasoning, Dish, 2.5f);
    }

    [Fact]
    public void ChocolatesMadeAsTheTipsShowAreEatenRoundAfterRound()
    {
        Open(guide: false);
        for (int round = 0; round < 2; round++)   // a fresh dish each round, the same pan
        {
            Guest guest = StallKit.ReadyGuest();
            string[] order = StallKit.Order(guest);   // chocolate00<mould>_<B|W>, seasoning_placed_00<n>

            // For "chocolate003_W" and "seasoning_placed_002", index 11 gives mould '3', the
            // suffix gives white and the last character gives seasoning '2'.
            Make(order[0][11], order[0].EndsWith("_W"), order[1].Last());
            GameObject dish = Dish;
            Assert.Equal(2, dish.transform.Find("container").childCount);   // the chocolate (the mould gone) and the seasoning
            StallKit.Serve(dish, guest);

            Assert.Equal("Eatting", dish.name);
            Assert.Equal(PlayerState.Eat, guest.CurrentState);
            // Lets the eaten dish leave before the next round looks up a fresh one.
            Engine.Run(1f);
        }
    }

    [Fact]
    public void GuideOrdersWhiteChocolateInTheFirstMouldAndTheLastMouldPutCounts()
    {
        Open(guide: true);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);

        // Mould 3 goes in first, and Make then puts mould 1; only the last mould must count.
        SweetStall.Drag("mouldmove/03", Dish, 0.5f);
        Make('1', true, '1');
        StallKit.Serve(Dish, guest);

        Assert.Equal(new[] { "chocolate001_W", "seasoning_placed_001" }, order);
        Assert.Equal(PlayerState.Eat, guest.CurrentState);   // in the guide a wrong dish is not eaten
        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P008", true));
    }

    [Fact]
    public void EveryOrderIsAMouldAChocolateAndASeasoningAsTheTipsShowThem()
    {
        var orders = StallKit.Orders(Open(guide: false), 60);
        foreach (var (recipe, shown) in orders)
        {
            // A mould key like "mould003" turns into the shown "chocolate003_B" through
            // Substring(5).
            string mould = recipe.Values.Keys.Single(k => k.StartsWith("mould00"));
            string seasoning = recipe.Values.Keys.Single(k => k.StartsWith("seasoning_placed_00"));
            bool dark = recipe.Values.ContainsKey("chocolate1");

            Assert.Equal(3, recipe.Values.Count);
            // Every order has exactly one of the two chocolates, chocolate1 going with "_B".
            Assert.True(dark || recipe.Values.ContainsKey("chocolate2"));
            Assert.Equal(new[] { "chocolate" + mould.Substring(5) + (dark ? "_B" : "_W"), seasoning }, shown);
            Assert.NotNull(GameObject.Find("mouldmove/0" + mould.Last()));
            Assert.NotNull(GameObject.Find("seasoning/0" + seasoning.Last()));
        }
        // Across 60 orders both chocolates must appear.
        Assert.Equal(2, orders.Select(o => o.Recipe.Values.ContainsKey("chocolate1")).Distinct().Count());
    }

    [Fact]
    public void PanPoursOnlyIntoAMouldAndOnlyAFullPanOrAStartedDishGoesToTheTrash()
    {
        Open(guide: false);
        GameObject pan = Pan;
        GameObject dish = Dish;
        StallKit.Drag(pan, StallKit.TrashPoint);
        // An empty pan dragged to the trash must survive, as asserted below.
        Engine.Run(0.5f);
        SweetStall.Drag("SmallChocolateA", pan, 1.5f);
        // Poured with no mould, nothing lands, and seasoning on that dish adds nothing either.
        StallKit.Drag(pan, dish.transform.position);
        SweetStall.Drag("seasoning/01", dish, 2.5f);
        Assert.Equal(0, dish.transform.Find("container").childCount);
        Assert.True(pan);

        StallKit.Drag(pan, StallKit.TrashPoint);
        StallKit.Drag(dish, StallKit.TrashPoint);
        Engine.Run(1f);
        // The full pan is destroyed by the trash, while the untouched dish stays.
        Assert.False(pan);
        Assert.True(dish);
        SweetStall.Drag("mouldmove/02", dish, 0.5f);
        StallKit.Drag(dish, StallKit.TrashPoint);
        Engine.Run(1f);

        // A dish with a mould is destroyed, and an empty dish and a pan are found afterwards.
        Assert.False(dish);
        Assert.Equal(0, Dish.transform.Find("container").childCount);
        Assert.NotNull(Pan);
    }
}
