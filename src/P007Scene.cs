/*
 * Runs a barbecue page: ten food items are dragged onto one of four grill slots, where a
 * P007Barbecue copy appears, one of two seasoning bottles dropped near a grilled item seasons it,
 * and the seasoned item is then dragged to a guest to be eaten. InitGame wires the drag callbacks
 * on foods and bottles and fills mBarbecueLocations, which both the food and bottle handlers scan.
 * During the newbie guide only BarbecuePos1 accepts food, the recipe is fixed, and each completed
 * step launches the next guide move.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;

public class P007Scene : PBase
{
    public UIAtlas P007UIAtlas;
    /// <summary>
    /// Holds BarbecuePos1 to BarbecuePos4 in order; a slot counts as occupied when it has a child,
    /// and the bottle handler reads that first child's P007Barbecue.
    /// </summary>
    protected List<GameObject> mBarbecueLocations;

    protected override void SuperAwake()
    {
        base.SuperAwake();
    }

    protected override void SuperStart()
    {
        base.SuperStart();
    }

    protected override void InitGame()
    {
        base.InitGame();
        InitFoods();
        InitBarbecueLocations();
        InitBottle();
        Common.PlaySoundEffect("P007:007");
    }

    /// <summary>
    /// 食材在被拖动的时候，检查是否碰到某个烧烤位
    /// </summary>
    protected bool OnFoodsMoving(DragObject obj, Vector2 delta)
    {
        DragItem food = obj as DragItem;

		// The first free slot in list order whose 100-unit circle holds the food's trigger points
		// wins, so overlapping regions resolve to the lower-numbered slot.
		for (int i=0; i<mBarbecueLocations.Count; ++i)
		{
			if (IsNewbieGuiding() && (mBarbecueLocations[i].name != "BarbecuePos1")) continue;

			if (food.IsTriggerPointsInCircularRegionByScreenCoord(mBarbecueLocations[i], 100.0f) 
			    && mBarbecueLocations[i].transform.childCount == 0)
			{
                // 恢复对象
                UISprite spr = food.gameObject.GetComponent<UISprite>();
                spr.alpha = food.GobackSpriteAlpha;
                // The dragged food itself is sent back with its original alpha and its sprite
                // tween is killed, while a separate barbecue instance is generated at the slot.
                food.GoBack(0.0f, 0.0f, true);
                HOTween.Kill(spr);

                // 为食材创建一个烧烤位置实例化
                P007Barbecue barbecue = P007Barbecue.GenerateByFood(food, mBarbecueLocations[i]);
                barbecue.OnMoving += OnCookedFoodMoving;
                barbecue.TouchBeginSoundID = "P007:005";

                // 如果是新手引导状态，那么现在应该引导用户拖动调料瓶
                LaunchGuideMove(GameObject.Find("bottle001"), new Vector3(.07f, -0.1f, .0f), 
                                GameObject.Find("BarbecuePos1"), new Vector3(.04f, -.02f, .0f), 0.6f, true);

				return true;
			}
		}

		return false;
    }
    
    /// <summary>
    /// 已实例化的食材被拖动的时候，检测是否进食
    /// </summary>
    protected bool OnCookedFoodMoving(DragObject obj, Vector2 delta)
    {
        // The trash check runs before the eating check, so a barbecue handled by TakeoutTheTrash
        // never reaches EatFood.
        if (TakeoutTheTrash(obj)) return true;

        P007Barbecue barbecue = obj as P007Barbecue;
        // Only seasoned items can be eaten; CalcRecipe builds the recipe EatFood checks, and on
        // success both sprites drop to depth 0.
        if (barbecue.IsPutSpices)
        {
            if (EatFood(barbecue, barbecue.CalcRecipe()))
            {
                barbecue.CurSprite.depth = 0;
                barbecue.TempSprite.depth = 0;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 调料瓶被结束拖动时，检查是否可以将调料放到实例化的食材上面
    /// </summary>
    protected bool OnTouchBottleEnd(DragObject obj)
    {
        DragItem bottle = obj as DragItem;
        P007Barbecue barbecue = null;
        // This start value exceeds any accepted distance, and only occupied slots closer than 100
        // are kept, nearest first; for example, distances 80 and 40 pick the 40 slot, while a lone
        // 120 picks none.
        float minDistance = 9999999f; // 取最大距离值
        float distance = 0.0f;
        // 轮询四个位置里的烧烤食材
        for (int i = 0; i < mBarbecueLocations.Count; ++i)
        {
            if (mBarbecueLocations[i].transform.childCount != 0)
            {
                distance = bottle.CalcDistanceByScreenCoord(mBarbecueLocations[i]);
                if (distance < minDistance && distance < 100.0f) //两个坐标绝对距离需要小于100像素
                {
                    minDistance = distance;
                    barbecue = mBarbecueLocations[i].transform.GetChild(0).GetComponent<P007Barbecue>();
                }
            }
        }
        // PutBottle is only called when a slot was found, and LaunchGuideWaiting runs only if
        // PutBottle returns true; its callback, fired once the food is shown, points the guide
        // from slot 1 to the ready guest's mouth.
        if (barbecue != null && 
            barbecue.PutBottle(obj, () => {
                // 显示食物后的回调
                if (mGuide != null) // 如果新手引导存在，那么现在应该引导用户拖动食物到嘴里
                {
                    LaunchGuideMove(GameObject.Find("BarbecuePos1"), new Vector3(.07f, -.02f, .0f), 
                                    QueryReadyGuest().MouthLocation, new Vector3(.1f, -.1f, .0f), 0.7f, false);
                }
            }))
        {
            // 引导用户等待食物烤熟
            LaunchGuideWaiting();
            return true;
        }
        return false;
    }

    protected override void OnNotifyGohome()
    {
        // Stops the sound effect started in InitGame.
        Common.StopSoundEffect("P007:007");
    }
    
    protected override void OnNotifyGuideStart()
    {
        base.OnNotifyGuideStart();
        LaunchGuideMove(GameObject.Find("food001"), new Vector3(.1f, -.1f, .0f), 
                        GameObject.Find("BarbecuePos1"), new Vector3(.1f, -.1f, .0f), new Vector3(.0f, .04f, .0f), 0.5f, false);
    }

    /// <summary>
    /// 父类会调用该函数
    /// </summary>
    protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
    {
        recipe = new Recipe();
        content = new GameObject();

		string foodName;
		string bottleName;

        // The guide always asks for food001 with bottle001 to match its guided steps; otherwise
        // the integer Random.Range excludes its upper bound, giving food001 to food010 and
        // bottle001 to bottle002, the same items wired in InitFoods and InitBottle.
        if (IsNewbieGuiding())
        {
            foodName = "food001_cooked";
            bottleName = "bottle001";
        }
        else
        {
			foodName = "food" + string.Format("{0:000}", Random.Range(1, 11)) + "_cooked";
			bottleName = "bottle00" + Random.Range(1, 3);
		}

        recipe.Add(foodName, 1);
        recipe.Add(bottleName, 1);

        UISprite spr = NGUITools.AddSprite(content, P007UIAtlas, foodName);
        spr.MakePixelPerfect();
        // The food and bottle sit 55 units left and right of the content origin, and the caller
        // receives the 0.4 scale.
        spr.gameObject.transform.localPosition = new Vector3(-55, 50, 0);

        spr = NGUITools.AddSprite(content, P007UIAtlas, bottleName);
        spr.MakePixelPerfect();
        spr.gameObject.transform.localPosition = new Vector3(55, 50, 0);

        scale = 0.4f;
    }

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P007;
    }
    
    protected void InitFoods()
    {
        DragItem item;
        // Names are zero-padded, for example i=7 gives "food007", and each of food001 to food010
        // is expected in the scene.
        for (int i=1; i<=10; ++i)
        {
			item = GameObject.Find("food" + string.Format("{0:000}", i)).GetComponent<DragItem>();
			item.OnMoving += OnFoodsMoving;
            item.TouchBeginSoundID = "P007:001";
		}
    }

    /// <summary>
    /// 初始化烧烤位置
    /// </summary>
    protected void InitBarbecueLocations()
    {
        mBarbecueLocations = new List<GameObject>();
        for (int i = 1; i <= 4; ++i)
        {
            mBarbecueLocations.Add(GameObject.Find("BarbecuePos" + i));
        }
    }

    /// <summary>
    /// 初始化调料瓶
    /// </summary>
    protected void InitBottle()
    {
        for (int i = 1; i <= 2; ++i)
        {
			// The concatenation yields bottle001 and bottle002, and it only matches the padded
			// form while i is a single digit.
			DragItem bottle = GameObject.Find("bottle00" + i).GetComponent<DragItem>();
			bottle.OnTouchEnd += OnTouchBottleEnd;
            bottle.TouchBeginSoundID = "P007:003";
		}
    }
}
