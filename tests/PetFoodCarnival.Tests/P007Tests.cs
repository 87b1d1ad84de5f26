/*
 * Tests for the BBQ stall, each building a counter and then driving P007Scene with drags and
 * engine time. The counter has ten foods, four grill places and two spice bottles. Grill drops a
 * food on a place and waits 6 s. Spice drops a bottle and waits 3 s. The tests chain these steps
 * to match a guest's order. They also check the guide's fixed order, that every generated order
 * can be made from the counter, where a spice lands, what the trash takes, and the grill sound.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The BBQ stall, P007Scene.</summary>
public class P007Tests : CounterTest
{
    private P007Scene Open(bool guide)
    {
        Build("P007", guide);
        // "{0:000}" pads to three digits (i = 1 gives "food001"); the foods sit in a row at y =
        // -650, from x = -850 to x = 500.
        for (int i = 1; i <= 10; i++) Put(string.Format("food{0:000}", i), -1000f + i * 150f, -650f);
        // The four places are 150 px apart (x = -450, -300, -150, 0), which the spice-reach test
        // below depends on.
        for (int i = 1; i <= 4; i++) Put("BarbecuePos" + i, -600f + i * 150f, -250f, false);
        // bottle001 is at x = 500 and bottle002 at x = 700.
        for (int i = 1; i <= 2; i++) Put("bottle00" + i, 300f + i * 200f, -450f);
        return StallKit.Start<P007Scene>();
    }

    private static GameObject Place(int i)
    {
        return GameObject.Find("BarbecuePos" + i);
    }

    // A food dragged onto the grill place: the scene's grilled food, once cooked.
    private static P007Barbecue Grill(string food, int place)
    {
        StallKit.Drag(GameObject.Find(food), Place(place).transform.position);
        Engine.Run(6f);
        // Looks the food up under the place, so a food the place refused gives null here.
        return Place(place).GetComponentInChildren<P007Barbecue>();
    }

    private static void Spice(string bottle, Vector3 at)
    {
        StallKit.Drag(GameObject.Find(bottle), at);
        Engine.Run(3f);
    }

    [Fact]
    public void FoodGrilledAndSpicedAsTheTipsShowIsEaten()
    {
        Open(guide: false);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);

        // The order names the cooked food (say "food003_cooked"); dropping the suffix gives the
        // raw food's object name on the counter.
        P007Barbecue food = Grill(order[0].Replace("_cooked", ""), 3);
        Spice(order[1], Place(3).transform.position);
        StallKit.Serve(food.gameObject, guest);

        // A served dish the guest accepts is renamed "Eatting".
        Assert.Equal("Eatting", food.name);
        Assert.Equal(PlayerState.Eat, guest.CurrentState);
    }

    [Fact]
    public void GuideOrdersTheFirstFoodWithTheFirstSpiceGrilledOnTheFirstPlace()
    {
        Open(guide: true);
        Guest guest = StallKit.ReadyGuest();

        // In the guide only the first place takes a food: after 0.5 s the food dropped on place 2
        // has not stayed there.
        StallKit.Drag(GameObject.Find("food001"), Place(2).transform.position);
        Engine.Run(0.5f);
        Assert.Equal(0, Place(2).transform.childCount);
        P007Barbecue food = Grill("food001", 1);
        Spice("bottle001", Place(1).transform.position);
        StallKit.Serve(food.gameObject, guest);

        Assert.Equal(new[] { "food001_cooked", "bottle001" }, StallKit.Order(guest));
        Assert.Equal(PlayerState.Eat, guest.CurrentState);
        // The default is true, so a missing key fails here just as an unchanged flag would.
        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P007", true));
    }

    [Fact]
    public void EveryOrderIsAFoodAndASpiceOnTheCounterAndTheTipsShowIt()
    {
        foreach (var (recipe, shown) in StallKit.Orders(Open(guide: false), 60))
        {
            string[] keys = recipe.Values.Keys.ToArray();

            // The recipe keys and the tips come in the same order: the cooked food, then the
            // spice.
            Assert.Equal(keys, shown);
            Assert.NotNull(GameObject.Find(keys[0].Replace("_cooked", "")));
            Assert.NotNull(GameObject.Find(keys[1]));
            Assert.StartsWith("bottle", keys[1]);
        }
    }

    [Fact]
    public void SpiceGoesToTheNearestFoodInReachAndOnlySpicedFoodIsServed()
    {
        Open(guide: false);
        Guest guest = StallKit.ReadyGuest();
        P007Barbecue first = Grill("food004", 2);
        P007Barbecue second = Grill("food005", 3);
        // A third food dropped on place 2, which already holds food004, is refused, so the place
        // keeps a single child.
        StallKit.Drag(GameObject.Find("food006"), Place(2).transform.position);
        Engine.Run(0.5f);
        Assert.Equal(1, Place(2).transform.childCount);

        // Dropped away from both grilled foods, the spice lands on neither, and the unspiced
        // food004 is then refused by the guest.
        Spice("bottle002", new Vector3(0f, 0.5f, 0f));
        StallKit.Serve(first.gameObject, guest);
        Assert.False(first.IsPutSpices || second.IsPutSpices);
        Assert.True(guest.IsReadyEatFood);
        Assert.Equal("food004", first.name);

        // Both places in reach (150 px apart): 60 px from the one, 90 px from the other, then the other way round.
        Spice("bottle002", Place(2).transform.position * 0.6f + Place(3).transform.position * 0.4f);
        Assert.True(first.IsPutSpices && !second.IsPutSpices);
        Spice("bottle001", Place(2).transform.position * 0.4f + Place(3).transform.position * 0.6f);
        Assert.True(second.IsPutSpices);
        // The two foods now carry different spices, so their recipes must differ.
        Assert.True(second.CalcRecipe() != first.CalcRecipe());

        StallKit.Drag(second.gameObject, StallKit.TrashPoint);
        Engine.Run(1f);
        // Unity's bool conversion is false for a destroyed object, which is how the trash taking
        // the food is checked.
        Assert.False(second);
    }

    [Fact]
    public void GrillSoundPlaysInTheStallAndStopsOnGoingHome()
    {
        Open(guide: false);
        Assert.True(Common.IsPlaySoundEffect("P007:007"));

        // Escape is registered as released for a single frame, then cleared so later steps don't
        // see it again.
        Input.KeysUp.Add(KeyCode.Escape);
        Engine.Step();
        Input.KeysUp.Clear();
        // PBase.IsLoading is static; it is set back after going home so the sound check below runs
        // with it cleared.
        PBase.IsLoading = false;

        Assert.False(Common.IsPlaySoundEffect("P007:007"));
    }
}
