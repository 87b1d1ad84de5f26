/*
 * Builds each stall machine from plain objects and checks what it adds to the dish: the juicer's
 * switch and fruit, the cone's scoops and topping, and the grill's cooking and spice. Helpers make
 * named children with optional sprites, draggable ingredients named after their sprite, and clicks
 * sent as a press and release at the object's screen point. Orders are Recipes with a count of 1
 * per key, compared with the machine's CalcRecipe through ==. Timings pass through Engine.Run, so
 * each assertion is tied to how far the machine's animations have gone.
 */
using UnityEngine;
using Xunit;

/// <summary>The stall machines build their part of the dish, as their scenes join them.</summary>
public class MachineTests : GameTest
{
    // A particle prefab where ParticleControl.Generate loads it: "Particles/<name>/<name>" with its emitter and renderer.
    private static void AddParticles(params string[] names)
    {
        foreach (string name in names)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<ParticleEmitter>();
            go.AddComponent<ParticleRenderer>();
            Resources.Add("Particles/" + name + "/" + name, go);
        }
    }

    private static GameObject Child(GameObject parent, string name, string sprite = null)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        if (sprite != null) go.AddComponent<UISprite>().spriteName = sprite;
        return go;
    }

    // An ingredient on the counter, its sprite named as the object (as the scenes' fruits, creams, foods and bottles).
    private static DragItem Item(GameObject parent, string name)
    {
        DragItem item = Child(parent, name, name).AddComponent<DragItem>();
        item.TouchSpriteName = name;
        return item;
    }

    // Press and release where the object is, as NGUI's UICamera sends them.
    private static void Click(GameObject go)
    {
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = UICamera.mainCamera.WorldToScreenPoint(go.transform.position) };
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
    }

    // The order as the scenes' OnNotifyShowRecipe build it.
    private static Recipe Order(params string[] keys)
    {
        Recipe recipe = new Recipe();
        // A repeated key is added again, as the full cone's two cream002 scoops need.
        foreach (string key in keys) recipe.Add(key, 1);
        return recipe;
    }

    // The juicer as P003Scene finds it ("juicer") with the children it looks up.
    private static P003Machine Juicer(GameObject ui)
    {
        GameObject juicer = Child(ui, "juicer");
        Child(juicer, "switch", "juicerButton");
        Child(juicer, "cap");
        Child(juicer, "juice").AddComponent<SkeletonAnimation>();
        Child(juicer, "cappoint");
        // The fruit's put point sits 200 above the juicer.
        Child(juicer, "fruitPutPoint").transform.localPosition = new Vector3(0f, 200f, 0f);
        Child(juicer, "fruit", "fruit001");
        Child(juicer, "ParticlePosition");
        return juicer.AddComponent<P003Machine>();
    }

    [Fact]
    public void SwitchStartsOnlyAPlacedFruitAndOnlyOnce()
    {
        GameObject ui = CreateUIRoot();
        P003Machine juicer = Juicer(ui);
        GameObject button = juicer.SwitchButton.gameObject;
        int begun = 0;
        juicer.OnBeginMake += () => begun++;

        // Clicked with no fruit placed, the juicer stays Idle.
        Click(button);
        Engine.Run(1f);
        Assert.Equal(P003MachineState.Idle, juicer.State);

        juicer.PutFruit(Item(ui, "fruit001"));
        Engine.Run(1.5f);
        // A second fruit goes in after the first has settled, and the click straight after finds
        // the machine still FruitPlacing and begins nothing.
        juicer.PutFruit(Item(ui, "fruit005"));
        Click(button);
        Assert.Equal(P003MachineState.FruitPlacing, juicer.State);
        Assert.Equal(0, begun);

        Engine.Run(1.5f);
        // Once the fruit has settled, the first click begins the juice and the second is ignored,
        // so OnBeginMake fires once.
        Click(button);
        Click(button);

        Assert.Equal(1, begun);
        Assert.Equal(P003MachineState.Making, juicer.State);
        Assert.Equal("juicerButton_enter", juicer.SwitchSprite.spriteName);
        // The later fruit005 has replaced fruit001 in both the fruit sprite and the juice skin.
        Assert.Equal("fruit005", juicer.FruitSprite.spriteName);
        Assert.Equal("fruit005", juicer.SkeletonAni.skeleton.SkinName);
    }

    // P006Scene: an empty cone dropped on a cone place, then scoops and a topping put on it.
    private static P006Cone Cone(GameObject ui, string place)
    {
        P006Cone cone = P006Cone.Generate(Child(ui, place), Item(ui, "cone1"));
        Engine.Step();
        return cone;
    }

    [Fact]
    public void ConeHoldsTheScoopsAndTheTopping()
    {
        GameObject ui = CreateUIRoot();
        P006Cone cone = Cone(ui, "conePositionSign1");

        // A scoop given 0.6 locks the cone while it goes on; each 1.5 s run waits that out.
        Assert.True(cone.PutSnowBall("cream003", 0.6f));
        Engine.Run(1.5f);
        Assert.True(cone.PutSnowBall("cream001", 0.6f));
        Engine.Run(1.5f);
        Assert.True(cone.PutSeasoning("seasoning_placed_002", 0.6f));
        Engine.Run(2f);

        Assert.True(Order("seasoning_placed_002", "cream003", "cream001") == cone.CalcRecipe());
        // The top object is the last scoop, not the topping.
        Assert.Equal("cream001", cone.GetTopGameObject().GetComponent<UISprite>().spriteName);
        Assert.True(cone.CanDrop());
    }

    [Fact]
    public void ConeTakesAtMostThreeScoopsAndOneToppingLast()
    {
        GameObject ui = CreateUIRoot();
        P006Cone topped = Cone(ui, "conePositionSign1");
        P006Cone full = Cone(ui, "conePositionSign2");

        // An empty cone takes no topping and cannot be dropped, and its top object is the cone
        // itself.
        Assert.False(topped.PutSeasoning("seasoning_placed_001", 0f));
        Assert.False(topped.CanDrop());
        Assert.Same(topped.gameObject, topped.GetTopGameObject());
        topped.PutSnowBall("cream004", 0.6f);
        // Locked while the 0.6 scoop goes on; unlocked 1.5 s later.
        Assert.True(topped.IsLocked);
        Engine.Run(1.5f);
        Assert.False(topped.IsLocked);
        Assert.True(topped.PutSeasoning("seasoning_placed_001", 0f));
        // Once topped, the cone takes neither a second topping nor another scoop.
        Assert.False(topped.PutSeasoning("seasoning_placed_003", 0f));
        Assert.False(topped.PutSnowBall("cream005", 0f));

        // Scoops given 0 are taken back to back with no engine step between, and a fourth is
        // refused.
        foreach (string cream in new[] { "cream002", "cream002", "cream006" }) Assert.True(full.PutSnowBall(cream, 0f));
        Assert.False(full.PutSnowBall("cream001", 0f));

        Assert.True(Order("seasoning_placed_001", "cream004") == topped.CalcRecipe());
        Assert.True(Order("cream002", "cream002", "cream006") == full.CalcRecipe());
    }

    // P007Scene: a food dropped on a grill place, then a spice bottle released over it.
    private static P007Barbecue Grill(GameObject ui, string food)
    {
        AddParticles("food_bbq02", "food_done", "drop_tiaoliao_bottle001", "drop_tiaoliao_bottle002");
        return P007Barbecue.GenerateByFood(Item(ui, food), Child(ui, "BarbecuePos1"));
    }

    private static UISprite Shown(P007Barbecue food)
    {
        // Whichever of the two sprites is more than half visible is the one on show.
        return food.CurSprite.alpha > 0.5f ? food.CurSprite : food.TempSprite;
    }

    [Fact]
    public void GrillCooksTheFoodAndTakesTheSpice()
    {
        GameObject ui = CreateUIRoot();
        P007Barbecue food = Grill(ui, "food003");
        Engine.Run(6.5f);
        int spiced = 0;

        // The callback runs once, by 3 s after the bottle.
        Assert.True(food.PutBottle(Item(ui, "bottle002"), () => spiced++));
        Engine.Run(3f);

        Assert.Equal(1, spiced);
        Assert.Equal("food003_cooked", Shown(food).spriteName);
        Assert.True(Order("food003_cooked", "bottle002") == food.CalcRecipe());
        // After spicing, the food is enabled again and can be dragged.
        Assert.True(food.enabled && food.CanDragMove);
    }

    [Fact]
    public void FlippedFoodSpicedWhileGrillingCooksItsShownSideAndWaitsForTheSpice()
    {
        GameObject ui = CreateUIRoot();
        P007Barbecue food = Grill(ui, "food007");
        Engine.Run(1f);
        // A click 1 s into grilling flips the food.
        Click(food.gameObject);
        Assert.True(food.IsInverse);
        Engine.Run(3.5f);

        Assert.True(food.PutBottle(Item(ui, "bottle001"), () => { }));
        Engine.Run(1.5f);
        // 1.5 s after the first spice the food is disabled, and a second bottle is refused.
        Assert.False(food.enabled);
        Assert.False(food.PutBottle(Item(ui, "bottle002"), () => { }));
        Engine.Run(2f);

        // Two seconds later the food is enabled again, with the cooked CurSprite on show after 8 s
        // on the grill in all.
        Assert.True(food.enabled);
        Assert.Same(food.CurSprite, Shown(food));
        Assert.Equal("food007_cooked", food.CurSprite.spriteName);
        Assert.True(Order("food007_cooked", "bottle001") == food.CalcRecipe());
    }
}
