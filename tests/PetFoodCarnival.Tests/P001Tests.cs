using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The burger stall's order and the burger its handlers build. Its scene and the player's moves are
/// shared with RoundTests, whose rounds run in this stall.</summary>
public class P001Tests : GameTest
{
    /// <summary>What a stall's scene holds around its counter, started as the loading scene leaves it, on its first play
    /// (the newbie guide) or a later one: the common scene (StallKit), the walkable map, and under Screen_Bottom (UI
    /// pixels) the dish and sauce templates. P002Tests builds its counter here too.</summary>
    public static GameObject Counter(string page, bool guide)
    {
        GameObject ui = StallKit.Build(page, guide);
        // As if the loading scene had already finished.
        PBase.IsLoading = false;
        GameObject bottom = StallKit.Node("Screen_Bottom", ui);
        GameObject dish = StallKit.Item("dishTemplate", bottom, 0f, 300f);
        StallKit.Node("container", dish);
        // The templates stay inactive; the scene clones them, as "dishTemplate(Clone)" in Dish
        // shows.
        dish.SetActive(false);
        StallKit.Node("sauceTemplate", bottom, typeof(UISprite)).SetActive(false);
        return bottom;
    }

    /// <summary>The P001 scene: two breads, eight foods on their desk places and their mask, four sauces, the trash.</summary>
    public static P001Scene Start(bool guide)
    {
        GameObject bottom = Counter("P001", guide);
        for (int i = 1; i <= 2; i++) StallKit.Item("bread" + i, bottom, -700f, 100f + i * 200f);
        for (int i = 1; i <= 8; i++) StallKit.Item("food00" + i, StallKit.Node("deskFood00" + i, bottom), -500f + i * 120f, 700f);
        for (int i = 1; i <= 4; i++) StallKit.Item("sauce00" + i, bottom, -700f + i * 200f, 1000f);
        StallKit.Node("deskFood_gray", bottom, typeof(UISprite));
        StallKit.Trash(bottom, 800f, 200f);
        return StallKit.Start<P001Scene>();
    }

    /// <summary>The frame loop in coarse steps: the rounds' guests walk, queue and eat over many seconds.</summary>
    public static void Wait(float seconds)
    {
        // 0.1 s frames keep long waits cheap.
        Engine.Run(seconds, 0.1f);
    }

    /// <summary>The player's drag (StallKit.Drag), then half a second for the scene to take what was dropped.</summary>
    public static void Drag(GameObject go, Vector3 to)
    {
        StallKit.Drag(go, to);
        Wait(0.5f);
    }

    public static GameObject Dish { get { return GameObject.Find("dishTemplate(Clone)"); } }

    /// <summary>The player's burger: the bottom bread, the foods and sauce named, the top bread.</summary>
    public static void Make(params string[] fillings)
    {
        Drag(GameObject.Find("bread1"), Dish.transform.position);
        foreach (string key in fillings)
        {
            Drag(GameObject.Find(key), Dish.transform.position);
            // A sauce takes about 2 s to go on before the next drag.
            if (key.StartsWith("sauce")) Wait(2f);
        }
        Drag(GameObject.Find("bread2"), Dish.transform.position);
    }

    /// <summary>Makes what the guest's tips show (or the fillings given) between the breads and drags the dish to the
    /// guest's mouth; then the guest eats and the next dish comes.</summary>
    public static void Serve(Guest g, params string[] fillings)
    {
        string[] order = StallKit.Order(g);
        // The order starts and ends with a bread, so dropping the first and last leaves the
        // fillings: {"bread001", "food002", "bread002"} gives {"food002"}.
        Make(fillings.Length > 0 ? fillings : order.Skip(1).Take(order.Length - 2).ToArray());
        Drag(Dish, StallKit.Mouth(g));
        Wait(1.5f);
    }

    [Fact]
    public void TheBurgerMadeAsTheTipsShowIsEaten()
    {
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);

        Serve(guest);
        Wait(1.5f);   // the guest pays

        Assert.Equal("bread001", order.First());
        Assert.Equal("bread002", order.Last());
        Assert.Equal(Paid(guest), StallKit.Coins());
    }

    /// <summary>What a served guest pays: GuestRewards (2 here), five times over for the rich cat.</summary>
    public static int Paid(Guest g)
    {
        // 2 × 5 = 10 for the rich cat.
        return g.Type == EntityType.Tuhao ? 10 : 2;
    }

    [Fact]
    public void TheGuideOrdersFood002AndServingItEndsTheGuide()
    {
        Start(true);
        Wait(7f);   // the host's talk, then the guide
        Guest guest = StallKit.ReadyGuest();

        Assert.Equal(new[] { "bread001", "food002", "bread002" }, StallKit.Order(guest));
        Serve(guest);
        Wait(1.5f);   // the guest pays

        Assert.Equal(Paid(guest), StallKit.Coins());
        // The default true makes a missing key fail the test.
        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P001", true));
    }
}
