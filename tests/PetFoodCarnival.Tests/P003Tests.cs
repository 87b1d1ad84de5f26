/*
 * Drives the juice stall's scene frame by frame as a player would and checks the drinks it makes.
 * Start lays out the counter objects and hands over to StallKit.Start. Juicer and Glass look up
 * the live juicer and glass on every use, so they follow whichever glass the scene has placed
 * after a serve or a trash. The tests chain Juice and Top with StallKit's drag, click and serve,
 * then check sprites, particle tints, machine state and coins.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The juice stall. The order a guest shows and the glass the player makes must match.</summary>
public class P003Tests : GameTest
{
    /// <summary>
    /// Eight fruits, six toppings whose sprites end in _01, the juicer with its switch and drop
    /// points, the inactive glass template and the spot where glasses stand.
    /// </summary>
    private static P003Scene Start(bool newbie)
    {
        GameObject ui = StallKit.Build("P003", newbie);
        for (int i = 1; i <= 8; i++) StallKit.Sprite("fruit00" + i, ui, "fruit00" + i, -900 + i * 80, -600);
        for (int i = 1; i <= 6; i++) StallKit.Sprite("dressUp00" + i, ui, "dressUp00" + i + "_01", 400 + i * 80, -600);
        GameObject juicer = StallKit.Node("juicer", ui);
        juicer.transform.localPosition = new Vector3(-600f, 200f, 0f);
        StallKit.Sprite("switch", juicer, "juicerButton", 150, 0);
        StallKit.Node("cap", juicer);
        StallKit.Node<SkeletonAnimation>("juice", juicer);
        StallKit.Node("cappoint", juicer).transform.localPosition = new Vector3(0f, 150f, 0f);
        StallKit.Node("fruitPutPoint", juicer).transform.localPosition = new Vector3(0f, 200f, 0f);
        StallKit.Sprite("fruit", juicer, "fruit001", 0, 50);
        StallKit.Node("ParticlePosition", juicer);
        GameObject template = StallKit.Node("glassTemplate", StallKit.Node("Screen_Bottom", ui), typeof(UISprite));
        template.transform.localPosition = new Vector3(-600f, -100f, 0f);
        StallKit.Node<UISprite>("liquid", template);
        StallKit.Node<UISprite>("dress", template);
        StallKit.Node("effectpoint", template);
        template.SetActive(false);
        StallKit.Node("glassposition", ui).transform.localPosition = new Vector3(400f, 0f, 0f);
        StallKit.Trash(ui, 900f, -300f);
        return StallKit.Start<P003Scene>();
    }

    private static P003Machine Juicer { get { return GameObject.Find("juicer").GetComponent<P003Machine>(); } }

    /// <summary>
    /// Single throws unless exactly one glass exists, so every use also checks that the scene never
    /// holds two glasses at once.
    /// </summary>
    private static P003Glass Glass { get { return Object.FindObjectsOfType<P003Glass>().Single(); } }

    // The player's part: a fruit into the juicer, then the switch; the scene pours it into a placed glass.
    private static void Juice(string fruit)
    {
        // 1.5 s lets the fruit settle before the switch; 3.5 s covers the juicing and the pour
        // into the placed glass.
        StallKit.Drag(GameObject.Find(fruit), Juicer.PositionSign.transform.position);
        Engine.Run(1.5f);
        StallKit.Click(Juicer.SwitchButton.gameObject);
        Engine.Run(3.5f);
    }

    private static void Top(string dress)
    {
        StallKit.Drag(GameObject.Find(dress), Glass.transform.position);
        Engine.Run(1f);
    }

    [Fact]
    public void GlassMadeAsTheGuestOrderedIsEatenAndPaid()
    {
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        string[] order = StallKit.Order(guest);
        string liquid = order.Single(s => s.StartsWith("glass001_0"));
        string dress = order.Single(s => s.StartsWith("dressUp"));

        // For example, liquid glass001_03 picks fruit003, and topping dressUp002_01 loses its
        // three-character _01 to become the counter's dressUp002.
        Juice("fruit00" + liquid[liquid.Length - 1]);
        Top(dress.Substring(0, dress.Length - 3));
        StallKit.Serve(Glass.gameObject, guest);
        Engine.Run(4.5f);

        // After the guest eats, the only glass left is a new one, neither poured nor topped.
        Assert.True(StallKit.Coins() > 0);
        Assert.False(Glass.IsPourWater || Glass.IsPutDress);
    }

    [Fact]
    public void GuideOrdersTheFirstJuiceAndToppingAndEndsWhenServed()
    {
        Recipe order = StallKit.Orders(Start(true), 1)[0].Recipe;
        Assert.True(order == StallKit.RecipeOf("dressUp001_01", "glass001_01"));

        Guest guest = StallKit.ReadyGuest();
        Juice("fruit001");
        Top("dressUp001");
        Assert.True(Glass.CalcRecipe() == order);
        StallKit.Serve(Glass.gameObject, guest);
        Engine.Run(0.5f);

        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P003", true));
    }

    [Fact]
    public void ToppingGoesOnlyOnAPouredGlassAndOnlyAFullGlassIsServed()
    {
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        Top("dressUp002");
        Assert.False(Glass.IsPutDress);

        Juice("fruit004");
        StallKit.Serve(Glass.gameObject, guest);
        Engine.Run(0.5f);

        // A glass with juice but no topping leaves the guest waiting and keeps its liquid and its
        // lack of topping.
        Assert.True(guest.IsReadyEatFood);
        Assert.Equal("glass001_04", Glass.Liquid.spriteName);
        Assert.False(Glass.IsPutDress);
    }

    private static Color Tint(GameObject effectParent)
    {
        // The newest effect is the parent's last child; its material's _TintColor is the colour
        // that gets compared.
        Transform effect = effectParent.transform.GetChild(effectParent.transform.childCount - 1);
        return effect.GetComponent<ParticleRenderer>().material.GetColor("_TintColor");
    }

    [Fact]
    public void EachFruitPoursItsSyrupInTheJuicersColour()
    {
        Start(false);
        for (int i = 1; i <= 8; i++)
        {
            // The juice is made and poured at once into the placed glass: both bubble in the fruit's colour.
            StallKit.Drag(GameObject.Find("fruit00" + i), Juicer.PositionSign.transform.position);
            Engine.Run(1.5f);
            StallKit.Click(Juicer.SwitchButton.gameObject);
            Engine.Run(1.1f);

            Assert.Equal("glass001_0" + i, Glass.Liquid.spriteName);
            Assert.Equal(Tint(Juicer.transform.Find("ParticlePosition").gameObject), Tint(Glass.EffectPoint));
            // The eighth glass is kept for the check after the loop. Each earlier glass sits 2.5
            // s, is trashed, and gets 3 s for a new glass to be placed.
            if (i == 8) break;
            Engine.Run(2.5f);
            StallKit.Drag(Glass.gameObject, StallKit.TrashPoint);
            Engine.Run(3f);
        }
        // The eighth fruit's tint, written in 0-255 channels and scaled to Unity's 0-1 range.
        Assert.Equal(new Color(43f, 14f, 17f, 255f) / 255f, Tint(Glass.EffectPoint));
    }

    [Fact]
    public void OneFruitAtATimeAndTheJuiceWaitsForTheNextGlass()
    {
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        Juice("fruit001");
        // fruit007 arrives while fruit006 is still in the juicer and is refused.
        StallKit.Drag(GameObject.Find("fruit006"), Juicer.PositionSign.transform.position);
        StallKit.Drag(GameObject.Find("fruit007"), Juicer.PositionSign.transform.position);
        Assert.Equal("fruit006", Juicer.FruitName);
        Engine.Run(1.5f);
        // The juice the next glass receives below is fruit005's, not fruit006's, so this later
        // drop counts.
        StallKit.Drag(GameObject.Find("fruit005"), Juicer.PositionSign.transform.position);
        Engine.Run(1.5f);
        StallKit.Click(Juicer.SwitchButton.gameObject);
        Engine.Run(3.5f);

        // The first glass holds its juice; the second juice waits in the juicer, bubbling.
        Assert.Equal(P003MachineState.Completed, Juicer.State);
        Assert.Equal("glass001_01", Glass.Liquid.spriteName);
        Transform bubbles = Juicer.transform.Find("ParticlePosition");
        Assert.True(bubbles.GetComponentInChildren<ParticleEmitter>().emit);

        Top("dressUp003");
        StallKit.Serve(Glass.gameObject, guest);
        Engine.Run(3.5f);

        // Once the first glass is served, the next glass fills from the held juice, the juicer
        // returns to Idle and its bubble effects are gone.
        Assert.True(Glass.IsPourWater);
        Assert.Equal("glass001_05", Glass.Liquid.spriteName);
        Assert.Equal(P003MachineState.Idle, Juicer.State);
        Assert.Equal(0, bubbles.childCount);
    }
}
