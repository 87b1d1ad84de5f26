/*
 * Drives drag items, a draggable 3D object and the trash bin the way NGUI's UICamera would, by
 * setting the current touch and then sending OnPress, OnDragStart, OnDrag and OnDragEnd straight
 * to the touched object with SendMessage. Each test builds its widgets under a fresh UI Root and
 * hooks OnMoving, whose true result means the scene has taken the move and the item stays put. It
 * then steps the engine clock and checks positions, depths, sprite names and callback counts.
 */
using UnityEngine;
using Xunit;

public class DragTests : GameTest
{
    // A sprite under the UI Root at x, y (UI units are screen pixels here), as the stalls hold their ingredients.
    private static GameObject Widget(GameObject parent, string name, float x, float y)
    {
        GameObject go = NGUITools.AddChild(parent);
        go.name = name;
        go.transform.localPosition = new Vector3(x, y, 0f);
        // Depth 5 is the resting depth: the first test expects 6 while the item is dragged and 5
        // again once it is back.
        go.AddComponent<UISprite>().depth = 5;
        return go;
    }

    // What NGUI's UICamera sends to the touched object, the touch at screenPos (default: on the object).
    private static void Touch(GameObject go, string message, object arg = null, Vector3? screenPos = null)
    {
        UICamera.currentTouchID = 0;
        // Without a given screenPos the touch lands on the object itself, projected by the UI
        // camera; the house test passes main-camera points instead, since the house is a 3D
        // object.
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = screenPos ?? UICamera.mainCamera.WorldToScreenPoint(go.transform.position) };
        go.SendMessage(message, arg);
    }

    [Fact]
    public void IngredientTriggersNearTheDishAndGoesBackWhenLetGo()
    {
        GameObject root = CreateUIRoot();
        GameObject dish = Widget(root, "dish", 300f, 0f);
        DragItem food = Widget(root, "food002", -300f, 0f).AddComponent<DragItem>();
        food.TouchSpriteName = "food002_touch";
        food.GobackSpriteName = "food002";
        UISprite sprite = food.GetComponent<UISprite>();
        int placed = 0, back = 0;
        // As P001Scene.OnFoodMoving: the scene takes the food once it is within 80 of the dish.
        food.OnMoving += (obj, delta) => ((DragItem)obj).IsTriggerPointsInCircularRegionByScreenCoord(dish, 80f) && ++placed > 0;
        food.OnGoBack += obj => ++back > 0;
        GameObject go = food.gameObject;
        Engine.Step();

        Touch(go, "OnPress", true);
        Touch(go, "OnDragStart");
        // Starting the drag raises the sprite one above its resting depth of 5 and swaps in the
        // touch sprite.
        Assert.Equal(6, sprite.depth);
        Assert.Equal("food002_touch", sprite.spriteName);
        Touch(go, "OnDrag", new Vector2(500f, 0f));
        // OnMoving is asked before each delta is applied. The first drag was judged at -300 and
        // moved the food to 200. This one is judged at 200, 100 short of the dish at 300, so the
        // scene declines and the food moves on to 260.
        Touch(go, "OnDrag", new Vector2(60f, 0f));
        Assert.Equal(0, placed);   // 100 from the dish
        Assert.Equal(260f, food.transform.localPosition.x);
        // Judged at 260, 40 from the dish and inside the 80 radius, so the handler counts the
        // placement and returns true.
        Touch(go, "OnDrag", new Vector2(10f, 0f));
        Assert.Equal(1, placed);
        Assert.Equal(260f, food.transform.localPosition.x);   // taken by the scene: not moved

        Touch(go, "OnDragEnd");
        Touch(go, "OnPress", false);
        // The 0.4 s lets the go-back finish: the food is back at -300, OnGoBack has fired once,
        // and depth and sprite are at their resting values again.
        Engine.Run(0.4f);
        Assert.Equal(new Vector3(-300f, 0f, 0f), food.transform.localPosition);
        Assert.Equal(1, back);
        Assert.Equal(5, sprite.depth);
        Assert.Equal("food002", sprite.spriteName);
    }

    [Fact]
    public void ChildTriggerPointsCountAgainstPlacesSeenByTheSceneCamera()
    {
        GameObject root = CreateUIRoot();
        CreateMainCamera();
        DragItem bottle = Widget(root, "bottle001", -300f, 0f).AddComponent<DragItem>();
        // Placed 300 right of the bottle's -300, the spout sits at the UI origin.
        Widget(bottle.gameObject, "spout", 300f, 0f);   // at the screen's centre
        GameObject grill = new GameObject("BarbecuePos1");   // 3D places, as P007Scene's
        GameObject far = new GameObject("BarbecuePos2");
        far.transform.position = new Vector3(2f, 0f, 0f);   // 307.2 pixels right of the centre
        Engine.Step();

        // BarbecuePos1 stays at the world origin, which the main camera also shows at the centre,
        // so the spout is 0 pixels from it. The bottle itself is 300 pixels away, so only its
        // child can make this true.
        Assert.True(bottle.IsTriggerPointsInCircularRegionByScreenCoord(grill, 80f));
        Assert.False(bottle.IsTriggerPointsInCircularRegionByScreenCoord(far, 300f));
        // The 307.2 is the spout's distance; measured from the bottle it would be 607.2. The last
        // argument compares to one decimal place.
        Assert.Equal(307.2f, bottle.CalcDistanceByScreenCoord(far), 1);
    }

    [Fact]
    public void TappingAHouseClicksItButDraggingOrLeavingItDoesNot()
    {
        CreateUIRoot();
        CreateMainCamera();
        GameObject house = new GameObject("P001");
        house.transform.position = new Vector3(2f, 1f, 0f);
        house.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        // As MainScene.AppendEventOnHouse: a drag sends the house back, a tap opens it.
        DragObject drag = house.AddComponent<DragObject>();
        // Only the press scale effect is non-zero.
        drag.TouchEffectPositionBy = drag.TouchEffectRotationBy = Vector3.zero;
        drag.TouchEffectScaleBy = Vector3.one * 0.1f;
        drag.CanDragMove = false;
        drag.OnMoving += (obj, delta) => { obj.GoBack(true); return false; };
        int clicks = 0;
        drag.OnClick += obj => ++clicks > 0;
        Vector3 onHouse = Camera.main.WorldToScreenPoint(house.transform.position);

        // A press and release at the same point is a tap, which gives one click.
        Touch(house, "OnPress", true, onHouse);
        Touch(house, "OnPress", false, onHouse);
        Assert.Equal(1, clicks);

        // A press that turns into a drag must not click on release.
        Touch(house, "OnPress", true, onHouse);
        Touch(house, "OnDragStart", null, onHouse);
        Touch(house, "OnDrag", new Vector2(40f, 0f), onHouse);
        Touch(house, "OnPress", false, onHouse);
        Touch(house, "OnPress", true, onHouse);
        // At this camera, 307.2 pixels span two world units, so 300 pixels right lies beyond the
        // collider's half-width of about 154. A release off the house must not click, and the
        // count stays at the first tap's 1.
        Touch(house, "OnPress", false, onHouse + new Vector3(300f, 0f, 0f));
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void DishDroppedOnTheTrashIsTakenOutEvenIfLetGo()
    {
        GameObject root = CreateUIRoot();
        GameObject bin = Widget(root, "Trash", -600f, -400f);
        UISprite front = Widget(bin, "front", 0f, 0f).GetComponent<UISprite>();
        UISprite back = Widget(bin, "back", 0f, 0f).GetComponent<UISprite>();
        // The point child, 50 above the bin, puts the drop target at (-600, -350).
        Widget(bin, "point", 0f, 50f);
        Trash trash = bin.AddComponent<Trash>();
        int begun = 0, ended = 0;
        trash.OnTakeoutBegin += () => begun++;
        trash.OnTakeoutEnd += () => ended++;
        DragItem dish = Widget(root, "dish", 0f, 0f).AddComponent<DragItem>();
        // The bool Takeout returns is handed back as OnMoving's result.
        dish.OnMoving += (obj, delta) => trash.Takeout(obj);   // as P001Scene.OnDishMoving for a spoilt dish
        GameObject go = dish.gameObject;
        Engine.Step();

        Touch(go, "OnPress", true);
        Touch(go, "OnDragStart");
        Touch(go, "OnDrag", new Vector2(-300f, -200f));
        // Judged at (-300, -200), which is 300 and 150 from the point, about 335 in all: too far.
        // The dish moves on to (-550, -400).
        Touch(go, "OnDrag", new Vector2(-250f, -200f));
        Assert.Equal(0, begun);   // 335 pixels from the bin's point
        // Judged at (-550, -400), which is 50 and 50 from the point, about 71: close enough to
        // begin the takeout.
        Touch(go, "OnDrag", new Vector2(10f, 0f));   // 71 pixels
        Assert.Equal(1, begun);
        Assert.False(dish.enabled);
        // The release comes after the takeout has begun, and the takeout still runs to its end.
        Touch(go, "OnPress", false);

        // At 0.3 s into the takeout the front sprite is at depth 90 and the back shows trash002;
        // by 0.9 s both are back.
        Engine.Run(0.3f);
        Assert.Equal(90, front.depth);
        Assert.Equal("trash002", back.spriteName);
        Engine.Run(0.6f);
        // UnityEngine.Object's equality reports a destroyed object as null, so this checks that
        // the dish was destroyed.
        Assert.True(dish == null);
        Assert.Equal(1, ended);
        Assert.Equal(0, front.depth);
        Assert.Equal("trash001", back.spriteName);
    }
}
