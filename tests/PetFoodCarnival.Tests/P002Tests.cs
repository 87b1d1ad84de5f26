using System.Linq;
using UnityEngine;
using Xunit;
using static P001Tests;

/// <summary>The hot dog stall's order and the hot dog its handlers build.</summary>
public class P002Tests : GameTest
{
    /// <summary>The P002 scene's counter: three buns (each with its bread001 sprite), two sausages, the grill (the scene's
    /// hotDogTemplate) and the four sauce bottles under breadSauce.</summary>
    private static P002Scene Start(bool guide)
    {
        GameObject bottom = Counter("P002", guide);
        // Each bun holds a child named bread001; FindGameObjectByName in Serve picks one of them.
        for (int i = 1; i <= 3; i++) StallKit.Node("bread001", StallKit.Item("bread00" + i, bottom, -700f, i * 200f), typeof(UISprite));
        for (int i = 1; i <= 2; i++) StallKit.Item("hotdog00" + i, bottom, -500f + i * 150f, 700f);
        GameObject grill = StallKit.Node("grill", bottom);
        grill.transform.localPosition = new Vector3(400f, 700f, 0f);
        StallKit.Node("container", grill);
        GameObject sauces = StallKit.Node("breadSauce", bottom);
        // The bottles are named "001" to "004", so "breadSauce002" in an order becomes
        // "breadSauce/002" in Serve.
        for (int i = 1; i <= 4; i++) StallKit.Item("00" + i, sauces, -700f + i * 200f, 1000f);
        P002Scene scene = StallKit.Start<P002Scene>();
        scene.hotDogTemplate = grill;   // a serialized field of the scene, hidden in the inspector
        return scene;
    }

    /// <summary>The player's hot dog: a bun on the dish, a sausage grilled then put in it, the sauces named; then the dish
    /// goes to the guest's mouth.</summary>
    private static void Serve(Guest g, string[] sauces)
    {
        GameObject bottom = GameObject.Find("Screen_Bottom");
        Drag(WJUtils.FindGameObjectByName(bottom, "bread001"), Dish.transform.position);
        GameObject grill = GameObject.Find("grill/container");
        Drag(GameObject.Find("hotdog001"), grill.transform.position);
        // The sausage grills for 2.5 s and is then the first child of the grill's container.
        Wait(2.5f);
        Drag(grill.transform.GetChild(0).gameObject, Dish.transform.position);
        foreach (string sauce in sauces)
        {
            Drag(GameObject.Find("breadSauce/" + sauce.Replace("breadSauce", "")), Dish.transform.position);
            Wait(2f);
        }
        Drag(Dish, StallKit.Mouth(g));
        Wait(3f);
    }

    [Fact]
    public void TheHotDogMadeAsTheTipsShowIsEaten()
    {
        // Overrides the seed of 7 set for every test.
        UnityEngine.Random.InitState(11);   // here the first order has sauces (whatever it shows is built)
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);

        Serve(guest, order.Where(s => s.StartsWith("breadSauce")).ToArray());

        Assert.Equal(new[] { "bread001", "hotdog_1", "bread003" }, order.Take(3));
        Assert.Equal(Paid(guest), StallKit.Coins());
    }

    [Fact]
    public void TheGuideOrdersAPlainHotDogAndServingItEndsTheGuide()
    {
        Start(true);
        Wait(7f);   // the host's talk, then the guide
        Guest guest = StallKit.ReadyGuest();

        Assert.Equal(new[] { "bread001", "hotdog_1", "bread003" }, StallKit.Order(guest));
        Serve(guest, new string[0]);

        Assert.Equal(Paid(guest), StallKit.Coins());
        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P002", true));
    }
}
