/*
 * Drives the fried chicken stall's scene as a player would. Start builds the basket, sauce bottles
 * and dish template, then wires the fryer spots, clips, bubbles and count labels into a new
 * P005Scene before one frame runs. Fry, Clip and Sauce are the player's moves, each followed by a
 * wait. The tests decode a guest's tips into a piece kind, a count and an optional sauce, then
 * check what the dish holds and whether the guest pays.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The fried chicken stall. The order a guest shows and the dish the player fills must match.</summary>
public class P005Tests : GameTest
{
    /// <summary>
    /// The DragItem's TouchSpriteName is the same sprite the piece shows on the counter.
    /// </summary>
    private static GameObject Item(string name, GameObject parent, string sprite, float x, float y)
    {
        DragItem item = StallKit.Sprite(name, parent, sprite, x, y).gameObject.AddComponent<DragItem>();
        item.TouchSpriteName = sprite;
        return item.gameObject;
    }

    // The stall as its scene holds it: the basket of wings and drumsticks, the fryer with its clips, sauces, the dish.
    private static P005Scene Start(bool newbie)
    {
        GameObject ui = StallKit.Build("P005", newbie);
        UserData.Instance.SetValue("House:P005_video_done", true);
        GameObject bottom = StallKit.Node("Screen_Bottom", ui);
        StallKit.Node("FoodCountLabel", bottom, typeof(UILabel)).SetActive(false);
        StallKit.Node("sauceTemplate", bottom, typeof(UISprite)).SetActive(false);
        GameObject dish = StallKit.Sprite("dish", StallKit.Node("desk", ui), "dish", 300f, -300f).gameObject;
        dish.AddComponent<DragObject>();
        StallKit.Node("container", dish);
        dish.SetActive(false);
        GameObject basket = StallKit.Node("basket", ui);
        GameObject bottles = StallKit.Node("bottle", ui);
        for (int i = 1; i <= 5; i++)
        {
            Item("chickenMove0" + i, basket, "chickenWing", -900f + i * 80f, -600f);
            Item("drumStickMove0" + i, basket, "drumstick", -900f + i * 80f, -450f);
            if (i <= 4) Item("0" + i, bottles, "sauceBottle00" + i, 400f + i * 100f, -600f);
        }
        // Added directly so its fryer fields are set before Engine.Step runs its first frame.
        P005Scene scene = new GameObject("PBase").AddComponent<P005Scene>();
        scene.machineDrumPos = StallKit.Sprite("drumPos", ui, "oil", -600f, 0f).gameObject;
        scene.machineChickenPos = StallKit.Sprite("chickenPos", ui, "oil", -300f, 0f).gameObject;
        scene.clip01 = Item("clip01", ui, "clip001", -600f, -250f);
        scene.clip02 = Item("clip02", ui, "clip002", -300f, -250f);
        scene.bubble01 = StallKit.Node("bubble01", ui);
        scene.bubble02 = StallKit.Node("bubble02", ui);
        scene.drumCountLable = StallKit.Node<UILabel>("drumCount", ui);
        scene.chickenCountLable = StallKit.Node<UILabel>("chickenCount", ui);
        Engine.Step();
        return scene;
    }

    private static GameObject Dish { get { return GameObject.Find("desk/dish(Clone)"); } }

    // Pieces from the basket into the fryer ("chickenMove0" or "drumStickMove0"), fried for two seconds.
    private static void Fry(string piece, int count)
    {
        GameObject pot = GameObject.Find(piece.StartsWith("drum") ? "drumPos" : "chickenPos");
        // Names run from piece + 1. For example, drumStickMove0 with count 2 drags drumStickMove01
        // and drumStickMove02, so count must stay within the basket's five.
        for (int i = 1; i <= count; i++) StallKit.Drag(GameObject.Find(piece + i), pot.transform.position);
        Engine.Run(2.5f);
    }

    // One piece with the fryer's clip (clip01 drumsticks, clip02 wings) onto the dish.
    private static void Clip(string clip)
    {
        StallKit.Drag(GameObject.Find(clip), Dish.transform.position);
        Engine.Run(0.5f);
    }

    private static void Sauce(int bottle)
    {
        StallKit.Drag(GameObject.Find("bottle/0" + bottle), Dish.transform.position);
        Engine.Run(1f);
    }

    [Fact]
    public void DishFilledAsTheGuestOrderedIsEatenAndPaid()
    {
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);
        bool wings = order.Contains("chickenWing_01");
        // The count is the X entry's number (X2 gives 2). The sauce entry may be missing; when
        // present, its last digit picks the bottle.
        int count = int.Parse(order.Single(s => s.StartsWith("X")).Substring(1));
        string sauce = order.SingleOrDefault(s => s.StartsWith("sauceBottle"));

        Fry(wings ? "chickenMove0" : "drumStickMove0", count);
        // One clip drag per piece, using the clip that matches the kind that was fried.
        for (int i = 0; i < count; i++) Clip(wings ? "clip02" : "clip01");
        if (sauce != null) Sauce(sauce[sauce.Length - 1] - '0');
        StallKit.Serve(Dish, guest);
        Engine.Run(4.5f);

        Assert.True(StallKit.Coins() > 0);
    }

    [Fact]
    public void GuideOrdersOneDrumstickAndEndsWhenServed()
    {
        Assert.True(StallKit.Orders(Start(true), 1)[0].Recipe == StallKit.RecipeOf("drumstick_01"));

        Guest guest = StallKit.ReadyGuest();
        Fry("drumStickMove0", 1);
        Clip("clip01");
        StallKit.Serve(Dish, guest);
        Engine.Run(0.5f);

        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P005", true));
    }

    [Fact]
    public void DishTakesOneKindUpToThreePiecesThenOneSauce()
    {
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        // Sauce on an empty dish, then a serve, which leaves the guest waiting and puts no sauce
        // on the dish.
        Sauce(1);
        StallKit.Serve(Dish, guest);
        Engine.Run(0.5f);
        Assert.True(guest.IsReadyEatFood);

        // Four drumsticks and one wing are fried and all clipped, then two sauces are added. The
        // dish keeps only the first three drumsticks and the first sauce.
        Fry("drumStickMove0", 4);
        Fry("chickenMove0", 1);
        for (int i = 0; i < 4; i++) Clip("clip01");
        Clip("clip02");
        Sauce(3);
        Sauce(2);

        string[] onDish = Dish.transform.Find("container").GetComponentsInChildren<UISprite>().Select(s => s.spriteName).ToArray();
        Assert.Equal(new[] { "drumstick_01", "drumstick_01", "drumstick_01", "sauce003" }, onDish);
        Assert.True(guest.IsReadyEatFood);
    }
}
