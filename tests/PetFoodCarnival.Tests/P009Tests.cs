/*
 * Tests for the cake stall, each building a counter and driving P009Scene with drags. The counter
 * has four cakes, six cream bottles and six seasonings, with the first three fruits and the last
 * three toppings. Make drops a cake, a cream and a seasoning onto the cloned dish, in that order.
 * The tests check generated and guide orders and the order of steps the dish accepts. They also
 * check what the trash takes and that a second cake or fruit replaces the first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The cake stall, P009Scene: a cake on the dish, a cream piped on it, a fruit or a topping (SweetStall in P008Tests.cs).</summary>
public class P009Tests : GameTest
{
    private static P009Scene Open(bool guide)
    {
        GameObject bottom = SweetStall.Build("P009", guide);
        // The template dish has a container; the scene works on its clone "dish01(Clone)", which
        // Dish finds.
        SweetStall.Hidden("dish01", bottom, 0f, -200f, true, typeof(UISprite), typeof(BoxCollider), typeof(DragObject));
        GameObject cakes = StallKit.Node("cakemove", bottom);
        GameObject bottles = StallKit.Node("bottle", bottom);
        GameObject creams = StallKit.Node("Cream", bottom);
        GameObject seasonings = StallKit.Node("seasoning_move", bottom);
        GameObject toppings = StallKit.Node("seasoning_ok", bottom);
        GameObject fruits = StallKit.Node("seasoning", bottom);
        StallKit.Node("Pos", fruits);
        // For i from 1 to 6, only i <= 4 gets a cake. Every i gets a bottle with a nozzle and a
        // seasoning. The hidden copy goes under "seasoning" for 1-3 and under "seasoning_ok" for
        // 4-6: i = 2 gives "seasoning/02", and i = 5 gives "seasoning_ok/05".
        for (int i = 1; i <= 6; i++)
        {
            string name = "0" + i;
            if (i <= 4) StallKit.Item(name, cakes, -900f + i * 110f, -650f);
            // A bottle's nozzle: its second trigger point, turned off while the bottle is held.
            StallKit.Node("nozzle", StallKit.Item(name, bottles, -400f + i * 110f, -650f)).transform.localPosition = new Vector3(0f, 60f, 0f);
            // A hidden cream copy per bottle under "Cream", matching the bottle's two-digit name.
            SweetStall.Hidden(name, creams);
            StallKit.Item(name, seasonings, 250f + i * 110f, -650f);
            SweetStall.Hidden(name, i <= 3 ? fruits : toppings);
        }
        P009Scene scene = StallKit.Start<P009Scene>();
        Engine.Run(0.5f);
        return scene;
    }

    /// <summary>
    /// Found anew on each read, so after a dish is served or trashed the property gives the next
    /// clone; tests re-read it rather than keep the old one.
    /// </summary>
    private static GameObject Dish { get { return GameObject.Find("dish01(Clone)"); } }

    // The player's cake: the cake on the dish, the cream piped on it, then the fruit or topping.
    private static void Make(char cake, char cream, char seasoning)
    {
        // Each drop is followed by a wait before the next step: 0.5 s after the cake, 2.5 s after
        // the cream and the seasoning.
        SweetStall.Drag("cakemove/0" + cake, Dish, 0.5f);
        SweetStall.Drag("bottle/0" + cream, Dish, 2.5f);
        SweetStall.Drag("seasoning_move/0" + seasoning, Dish, 2.5f);
    }

    private static bool SeasoningsTouchable()
    {
        // LINQ's All is true on no colliders, so this reads as touchable only as long as the
        // seasonings under "seasoning_move" have colliders.
        return GameObject.Find("seasoning_move").GetComponentsInChildren<BoxCollider>().All(c => c.enabled);
    }

    [Fact]
    public void CakesMadeAsTheTipsShowAreEatenRoundAfterRound()
    {
        Open(guide: false);
        for (int round = 0; round < 2; round++)   // a fresh dish each round (with seed 7: a fruit, then a topping)
        {
            Guest guest = StallKit.ReadyGuest();
            string[] order = StallKit.Order(guest);   // cake00<n>, Cream00<n>, seasoning_placed_00<n>

            // Last() takes the digit that ends each order key: "Cream004" gives '4', which names
            // "bottle/04".
            Make(order[0].Last(), order[1].Last(), order[2].Last());
            GameObject dish = Dish;
            StallKit.Serve(dish, guest);

            // A dish the guest accepts is renamed "Eatting".
            Assert.Equal("Eatting", dish.name);
            Assert.Equal(PlayerState.Eat, guest.CurrentState);
            Engine.Run(1f);
        }
    }

    [Fact]
    public void GuideOrdersTheFirstCakeCreamAndFruit()
    {
        Open(guide: true);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);

        Make('1', '1', '1');
        StallKit.Serve(Dish, guest);

        // The guide always orders the first cake, the first cream and the first fruit.
        Assert.Equal(new[] { "cake001", "Cream001", "seasoning_placed_001" }, order);
        Assert.Equal(PlayerState.Eat, guest.CurrentState);   // in the guide a wrong dish is not eaten
        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P009", true));
    }

    [Fact]
    public void EveryOrderIsACakeACreamAndASeasoningOnTheCounterAsTheTipsShowThem()
    {
        foreach (var (recipe, shown) in StallKit.Orders(Open(guide: false), 60))
        {
            // The tips show the recipe's keys in recipe order: cake, cream, seasoning.
            Assert.Equal(shown, recipe.Values.Keys);
            // Every ingredient in an order is wanted exactly once.
            Assert.All(recipe.Values.Values, n => Assert.Equal(1, n));
            Assert.NotNull(GameObject.Find("cakemove/0" + shown[0].Last()));
            Assert.NotNull(GameObject.Find("bottle/0" + shown[1].Last()));
            Assert.NotNull(GameObject.Find("seasoning_move/0" + shown[2].Last()));
        }
    }

    [Fact]
    public void CreamGoesOnlyOnACakeSeasoningsOnlyOnCreamAndOnlyAStartedDishGoesToTheTrash()
    {
        Open(guide: false);
        Guest guest = StallKit.ReadyGuest();
        GameObject dish = Dish;
        GameObject container = dish.transform.Find("container").gameObject;
        // Trashing the still-empty dish keeps it, so the same container is checked below.
        StallKit.Drag(dish, StallKit.TrashPoint);
        Engine.Run(0.5f);
        // Cream dropped on a dish with no cake adds nothing and leaves the seasonings locked.
        SweetStall.Drag("bottle/02", dish, 2.5f);
        Assert.Equal(0, container.transform.childCount);
        Assert.False(SeasoningsTouchable());

        SweetStall.Drag("cakemove/02", dish, 0.5f);
        Assert.False(SeasoningsTouchable());
        SweetStall.Drag("bottle/02", dish, 2.5f);
        Assert.True(SeasoningsTouchable());
        // The cake and its cream make two children in the container, and only now are the
        // seasonings touchable.
        Assert.Equal(2, container.transform.childCount);
        // A topping (4-6) is poured with its effect and makes the cake whole as a fruit (1-3) does.
        SweetStall.Drag("seasoning_move/05", dish, 2.5f);
        StallKit.Serve(dish, guest);
        Assert.Equal("Eatting", dish.name);

        Engine.Run(2f);
        // After 2 s the next dish is out; with a cake on it, it counts as started, so the trash
        // takes it.
        SweetStall.Drag("cakemove/03", Dish, 0.5f);
        dish = Dish;
        StallKit.Drag(dish, StallKit.TrashPoint);
        Engine.Run(1f);
        Assert.False(dish);
        // The dish that replaces the trashed one starts empty and locks the seasonings again.
        Assert.Equal(0, Dish.transform.Find("container").childCount);
        Assert.False(SeasoningsTouchable());
        SweetStall.Drag("cakemove/01", Dish, 0f);   // the dish trashed before its cream: a cake still goes on once
        Assert.Equal(1, Dish.transform.Find("container").childCount);
    }

    [Fact]
    public void AnotherCakeOrFruitPutOnTheDishTakesThePlaceOfTheFirst()
    {
        Open(guide: false);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);   // with seed 7: a fruit
        char cake = order[0].Last(), fruit = order[2].Last();

        // The first cake dropped is always a wrong one: '2' if the order wants '1', otherwise '1'.
        SweetStall.Drag("cakemove/0" + (cake == '1' ? '2' : '1'), Dish, 0.5f);
        // Make then adds the ordered cake and cream but a wrong fruit, chosen the same way.
        Make(cake, order[1].Last(), fruit == '1' ? '2' : '1');
        // The ordered fruit goes on last; the guest eating the dish shows that each later cake and
        // fruit replaced the earlier one.
        SweetStall.Drag("seasoning_move/0" + fruit, Dish, 1f);
        StallKit.Serve(Dish, guest);

        Assert.Equal(PlayerState.Eat, guest.CurrentState);
    }
}
