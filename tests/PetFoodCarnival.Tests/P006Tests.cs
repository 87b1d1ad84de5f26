/*
 * Tests the ice cream stall through its scene. CounterTest builds a stall with a trash and lays
 * out counter sprites, draggable unless told otherwise. Open places cones, two cone places, creams
 * and toppings, then starts P006Scene. Cone and Top are the player's moves, and the tests check
 * which cones a place accepts, what recipe a cone holds, and that orders match the tips.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the P006 and P007 stall tests share: the stall with its trash, and the counter's items.</summary>
public abstract class CounterTest : GameTest
{
    /// <summary>
    /// Set by Build. Put parents every counter item under it, so Build must run first.
    /// </summary>
    protected GameObject Ui;

    /// <summary>The common scene, the stall (IAP-locked) played free by video, the guide on or off.</summary>
    protected void Build(string page, bool guide)
    {
        Ui = StallKit.Build(page, guide);
        UserData.Instance.SetValue("House:" + page + "_video_done", true);
        StallKit.Trash(Ui, 900f, -600f);
    }

    /// <summary>A place or an ingredient on the counter (UI pixels), its sprite named as the object.</summary>
    protected GameObject Put(string name, float x, float y, bool drag = true)
    {
        GameObject go = StallKit.Sprite(name, Ui, name, x, y).gameObject;
        if (drag)
        {
            DragItem item = go.AddComponent<DragItem>();
            // Both the held look and the returned look use the item's own sprite.
            item.TouchSpriteName = item.GobackSpriteName = name;
        }
        return go;
    }
}

/// <summary>The ice cream stall, P006Scene.</summary>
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
        // Always drags cone1, whichever place is used. Returns null if no cone settled on the
        // place.
        StallKit.Drag(GameObject.Find("cone1"), Place(place).transform.position);
        Engine.Run(0.5f);
        return Place(place).GetComponentInChildren<P006Cone>();
    }

    private static void Top(P006Cone cone, string item)
    {
        StallKit.Drag(GameObject.Find(item), cone.GetTopGameObject().transform.position);
        Engine.Run(2.5f);
    }

    [Fact]
    public void ConeBuiltAsTheTipsShowIsEaten()
    {
        Open(guide: false);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);

        P006Cone cone = Cone(2);
        // The tips list the cone first (asserted below), so the remaining entries are the
        // fillings, added in the order shown.
        foreach (string item in order.Skip(1)) Top(cone, item);
        StallKit.Serve(cone.gameObject, guest);

        Assert.Equal("cone001", order[0]);
        Assert.Equal("Eatting", cone.name);
        Assert.Equal(PlayerState.Eat, guest.CurrentState);
    }

    [Fact]
    public void GuideOrdersOneScoopMadeOnTheFirstPlace()
    {
        Open(guide: true);
        Guest guest = StallKit.ReadyGuest();

        // During the guide, a cone dropped on the second place is not taken.
        StallKit.Drag(GameObject.Find("cone1"), Place(2).transform.position);
        Engine.Run(0.5f);
        Assert.Equal(0, Place(2).transform.childCount);
        P006Cone cone = Cone(1);
        Top(cone, "cream003");
        StallKit.Serve(cone.gameObject, guest);

        Assert.Equal(new[] { "cone001", "cream003" }, StallKit.Order(guest));
        Assert.Equal(PlayerState.Eat, guest.CurrentState);
        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P006", true));
    }

    [Fact]
    public void EveryOrderIsAConeThePlayerCanBuildAndTheTipsShowIt()
    {
        // Sixty orders, each checked against its tips minus the cone. Each must have one to three
        // creams and at most one topping, and every key must name an active object in the scene.
        foreach (var (recipe, sprites) in StallKit.Orders(Open(guide: false), 60))
        {
            Assert.True(StallKit.RecipeOf(sprites.Skip(1).ToArray()) == recipe);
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
        // A second cone on a place that is already taken is refused.
        StallKit.Drag(GameObject.Find("cone2"), Place(1).transform.position);
        Engine.Run(0.5f);
        Assert.Equal(1, Place(1).transform.childCount);
        P006Cone empty = Cone(2);

        // A cream dropped away from both cones adds nothing to either of them.
        StallKit.Drag(GameObject.Find("cream001"), new Vector3(0f, 0.5f, 0f));
        Engine.Run(2.5f);
        Assert.True(filled.CalcRecipe() == new Recipe());
        Top(filled, "cream002");
        // Only the filled cone is destroyed, so its Unity bool becomes false. The empty cone stays
        // on place 2 at its local origin.
        StallKit.Drag(empty.gameObject, StallKit.TrashPoint);
        StallKit.Drag(filled.gameObject, StallKit.TrashPoint);
        Engine.Run(1f);

        Assert.False(filled);
        Assert.Equal(0, Place(1).transform.childCount);
        Assert.Same(empty, Place(2).GetComponentInChildren<P006Cone>());
        Assert.Equal(Vector3.zero, empty.transform.localPosition);
    }
}
