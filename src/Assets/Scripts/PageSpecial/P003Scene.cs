/*
 * A juice-bar scene that wires the fruits, toppings, juicer and glass together. Fruits dragged
 * onto the juicer's cap point feed it, the switch starts blending, and OnMakeCompleted pours once
 * both the blend and the glass's grow-in have finished. The filled glass is then released for
 * dragging; dropping a topping on it garnishes it, and moving it hands it to the trash or to a
 * guest. After that hand-off, the base class notifications clear mCurGlass and generate a fresh
 * glass. Recipes shown to guests use the same sprite names the glass reports.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// 第三个场景，饮料搅拌机。
/// </summary>
public class P003Scene : PBase
{
	/// <summary>
	/// 动画图谱。
	/// </summary>
	public UIAtlas P003Atlas;
	
	/// <summary>
	/// Null between a glass being handed off and the next one being generated.
	/// </summary>
	protected P003Glass mCurGlass;
	protected P003Machine mCurMachine;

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
		InitFruits();
		InitDress();
		InitMachine();
		
		GenerateGlass();
	}
	
	/// <summary>
	/// 倒入饮料之后触发。
	/// </summary>
	protected void OnBeginMake()
	{
		LaunchGuideWaiting ();
		Common.PlaySoundEffect("P003:003");
		Common.PlaySoundEffect("P003:004");
	}
	
	protected void OnMakeCompleted()
	{
		// Reached both from the machine's completion event and from the end of the glass's grow
		// tween, so whichever finishes last triggers the pour. Setting Pouring stops a second call
		// from pouring again.
		if(mCurGlass != null && mCurGlass.IsPlaced && mCurMachine.State == P003MachineState.Completed)
		{
			mCurMachine.State = P003MachineState.Pouring;
			Common.PlaySoundEffect("P003:005");
			mCurGlass.PourWater(mCurMachine.FruitName, delegate()
			{
				// After the fill, the glass is raised, sent to its start position, re-enabled and
				// marked as not placed, which OnDressMoving requires before it accepts toppings.
				mCurGlass.IncreaseZorder(mCurGlass.gameObject, true);
				mCurGlass.GoBack(true);
				mCurGlass.enabled = true;
				mCurGlass.IsPlaced = false;
				LaunchGuideMove(GameObject.Find("dressUp001"), new Vector3(0.07f, -0.08f, 0f), GameObject.Find("glassposition"), new Vector3(-0.03f, 0.25f, 0f), 0.5f, false);
			});
		}
	}
	
	/// <summary>
	/// 用户在玻璃杯上按下鼠标。
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	protected bool OnGlassMoving(DragObject obj, Vector2 delta)
	{
		// The trash is tried whenever the glass holds anything; serving is tried only when the
		// glass has both liquid and a topping.
		if(mCurGlass.IsPourWater || mCurGlass.IsPutDress)
		{
			if(TakeoutTheTrash(mCurGlass))
			{
				return true;
			}
		}
		
		if(mCurGlass.IsPourWater && mCurGlass.IsPutDress)
		{
			if(EatFood(mCurGlass, mCurGlass.CalcRecipe()))
			{
				Common.PlaySoundEffect("P003:009");
				mCurGlass = null;
				return true;
			}
		}
		
		
		return false;
	}
	
	/// <summary>
	/// 处理水果拖动物体被按下。
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	protected bool OnTouchFruitBegin(DragObject obj)
	{
		// The cap opens on touch and closes on release only while the machine can take a fruit.
		if(mCurMachine.State == P003MachineState.Idle || mCurMachine.State == P003MachineState.FruitPlaced)
		{
			mCurMachine.Open();
		}
		
		return false;
	}
	
	/// <summary>
	/// 处理水果拖动物体松开。
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	protected bool OnTouchFruitEnd(DragObject obj)
	{
		if(mCurMachine.State == P003MachineState.Idle || mCurMachine.State == P003MachineState.FruitPlaced)
		{
			mCurMachine.Close();
		}
		
		return false;
	}
	
	/// <summary>
	/// 处理水果拖动物体被拖动。
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="delta"></param>
	/// <returns></returns>
	protected bool OnFruitMoving(DragObject obj, Vector2 delta)
	{
		DragItem item = obj as DragItem;
		
		//同一时间，只能放一种水果。
		if(mCurMachine.State == P003MachineState.Idle || mCurMachine.State == P003MachineState.FruitPlaced)
		{
			// A fruit counts as dropped when its trigger points lie within 100 of the cap point in
			// screen coordinates; in FruitPlaced, a new fruit replaces the old one.
			if (item.IsTriggerPointsInCircularRegionByScreenCoord(mCurMachine.PositionSign, 100f))
			{
				mCurMachine.PutFruit(item);
				LaunchGuideClick(GameObject.Find("switch"), new Vector3(0.035f, -0.05f, 0f), new Vector3(0f, 0f, 0f), 0.4f);
				return true;
			}
		}

        return false;
	}
	
	/// <summary>
	/// 处理配料拖动物体被拖动。
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="delta"></param>
	/// <returns></returns>
	protected bool OnDressMoving(DragObject obj, Vector2 delta)
	{
		DragItem item = obj as DragItem;
		
		//取玻璃杯是否存在，是否是已经放置，并且是拖动回归的状态，以及当前配料是否在杯里。
		if(mCurGlass != null && !mCurGlass.IsPlaced && mCurGlass.IsGoback() 
			&& mCurGlass.IsTriggerPointsInCircularRegionByScreenCoord(item.gameObject, 80f))
		{
			// Accepted only within 80 of the topping; PutDress consumes the item and true is
			// returned.
			mCurGlass.PutDress(item);
			if (mGuide != null) {
				LaunchGuideMove(GameObject.Find("glassposition"), new Vector3(0.07f, 0.02f, 0f), 
                                                QueryReadyGuest().MouthLocation, 
                                                new Vector3(0.08f, -0.08f, 0f) , new Vector3(0f, 0.15f, 0f), 0.7f, false);
			}
			return true;
		}
		return false;

	}
	
	protected override void OnNotifyGuideStart()
	{
		base.OnNotifyGuideStart();
		LaunchGuideMove(GameObject.Find("fruit001"), new Vector3(0.09f, -0.1f, 0f), GameObject.Find("fruitPutPoint"), Vector3.zero, new Vector3(0f, -0.04f, 0f), 0.6f, false);
	}
	
	/// <summary>
	/// 在新手指导期间，一定会给出新手指导；非新手指导期间，则会随机给出配方。
	/// </summary>
	protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
	{
		//玻璃杯里添加糖浆类的东西默认为第一种。
		string dressName;
		string sugar;
		// Random.Range with int bounds excludes the maximum, so toppings 1–6 and liquids 1–8 match
		// the six dressUp and eight fruit objects. During the newbie guide both are fixed to the
		// first, matching the fruit001 and dressUp001 objects the guide points at.
		if(IsNewbieGuiding())
		{
			dressName = "dressUp001_01";
			sugar = "glass001_01";
		}
		else
		{
			dressName = "dressUp00" + UnityEngine.Random.Range(1, 7).ToString() + "_01";
			sugar = "glass001_0" + UnityEngine.Random.Range(1, 9);
		}
		
		recipe = new Recipe();
		recipe.Add(dressName, 1);
		recipe.Add(sugar, 1);

		content = P003Glass.GenerateRecipeTips(P003Atlas, sugar, dressName);
		scale = 0.5f;
	}
	
	protected override PageNumber GetPageNum()
	{
		return PageNumber.P003;
	}
	
	/// <summary>
	/// 完成调料之后，玻璃杯就可以消失了，直接就可以创建新的玻璃杯。
	/// </summary>
	/// <param name="issucceed"></param>
	/// <param name="guest"></param>
	protected override void OnNotifyEatFoodBegin(bool issucceed, Guest guest)
	{
		base.OnNotifyEatFoodBegin(issucceed, guest);
		
		mCurGlass = null;
	}

	protected override void OnNotifyEatFoodEnd(bool issucceed, Guest guest)
	{
		base.OnNotifyEatFoodEnd(issucceed, guest);
		// The new glass is generated only after eating ends; mCurGlass is already null from the
		// begin notification.
		GenerateGlass();
	}
	
	protected override void OnNotifyTakeoutTheTrashBegin()
	{
		base.OnNotifyTakeoutTheTrashBegin();
		mCurGlass = null;
	}

	protected override void OnNotifyTakeoutTheTrashEnd()
	{
		base.OnNotifyTakeoutTheTrashEnd();
		GenerateGlass();
	}
	
	/// <summary>
	/// 处理所有的水果。
	/// </summary>
	protected void InitFruits()
	{
		// Objects named fruit001 to fruit008 must exist in the scene for the lookup to succeed.
		for(int i = 1; i <= 8; i++)
		{

            DragItem item;
			item = GameObject.Find("fruit00" + i).AddComponent<DragItem>();

            item.IsAutoMoveToCenter = true;
			item.TouchSpriteAlpha = 1f;
			item.GobackSpriteAlpha = 0.01f;

            UISprite sprite = item.gameObject.GetComponent<UISprite>();
			item.TouchSpriteName = sprite.spriteName;
			item.GobackSpriteName = sprite.spriteName;
			item.TouchIncreaseZorder = 10;
			item.OnMoving += OnFruitMoving;
			item.OnTouchBegin += OnTouchFruitBegin;
			item.OnTouchEnd += OnTouchFruitEnd;
			item.TouchBeginSoundID = "P003:001";
		}
	}
	
	/// <summary>
	/// 处理所有配料。
	/// </summary>
	protected void InitDress()
	{
		// The six toppings, dressUp001 to dressUp006, need only a drag handler.
		for(int i = 1; i <= 6; i++)
		{
			DragItem item;
			item = GameObject.Find("dressUp00" + i).AddComponent<DragItem>();

            item.IsAutoMoveToCenter = true;
			item.TouchSpriteAlpha = 1.0f;
			item.GobackSpriteAlpha = 0.01f;

            UISprite sprite = item.gameObject.GetComponent<UISprite>();

			item.TouchSpriteName = sprite.spriteName;
			item.GobackSpriteName = sprite.spriteName;
			item.TouchIncreaseZorder = 10;
			item.OnMoving += OnDressMoving;
			item.TouchBeginSoundID = "P003:006";
		}
	}
	
	/// <summary>
	/// 处理搅拌机。
	/// </summary>
	protected void InitMachine()
	{
		mCurMachine = GameObject.Find("juicer").AddComponent<P003Machine>();
		mCurMachine.OnMakeCompleted += OnMakeCompleted;
		mCurMachine.OnBeginMake += OnBeginMake;
	}
	
	/// <summary>
	/// 产生一个玻璃杯。
	/// </summary>
	protected void GenerateGlass()
	{
		// The grow callback goes through OnMakeCompleted, so a blend that finished before this
		// glass appeared is poured as soon as the glass reaches full size.
		mCurGlass = P003Glass.Generate(() => {
			OnMakeCompleted();
		});
		mCurGlass.OnMoving += OnGlassMoving;
		mCurGlass.TouchBeginSoundID = "P003:007";
	}
}
