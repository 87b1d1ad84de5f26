/*
 * Runs a food-assembly page where the guest's order is one optional sauce plus one to three
 * drumsticks or chicken wings, and the player builds a dish to match it. Basket pieces dragged
 * onto a machine slot are cloned there, up to five of each kind. After two seconds a clip can
 * carry them one at a time onto the dish, which takes up to three pieces of a single kind, and
 * then a sauce bottle can be poured over it. Every placement is also added to mRecipe, which is
 * passed to EatFood when the dish is dragged to a guest; if EatFood refuses, the dish is trashed.
 * FoodId, set on touch begin, decides which kind the drag handlers act on, and the
 * drumStickID/chickenWingID counters take machine pieces in the order they went in.
 * SetGameState(Start) and CreateDishByTemplate reset the dish after each serving or trash, while
 * the machine counts carry over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class P005Scene : PBase {

	/// <summary>
	/// Atlas the order picture in OnNotifyShowRecipe takes its sprites from.
	/// </summary>
	public UIAtlas P005Atlas;
	
	/// <summary>
	/// The draggable dish now on the desk. It is replaced by a fresh clone in CreateDishByTemplate
	/// after each serving or trash.
	/// </summary>
	protected DragObject mDish = null;
	
	/// <summary>
	/// Start means an empty dish, PutFoodInDish means at least one piece is placed, and
	/// PutSauceInDish means sauce has been poured, after which no more food can be added.
	/// </summary>
	protected P005GameState mGameState = P005GameState.Start;
	
	/// <summary>
	/// What is on the current dish, with one Add per piece or sauce, in the same form as the order
	/// built in OnNotifyShowRecipe, so EatFood can receive it.
	/// </summary>
	protected Recipe mRecipe = null;
	
	/// <summary>
	/// The four bottles named "01".."04" under "bottle"; their names later form the recipe key and
	/// the sauce sprite name.
	/// </summary>
	protected List<DragItem> mSauceBottle = new List<DragItem>();
    /// <summary>
    /// The five basket pieces of each kind; dragging one onto its machine slot clones it into the
    /// machine.
    /// </summary>
    private List<DragItem> mChickenWing = new List<DragItem>();
    private List<DragItem> mDrumStick = new List<DragItem>();
	
    /// <summary>
    /// Clones in the machine in insertion order. Index drumStickID-1 is the next piece the clip
    /// picks up, and it is the same object as DrumStickIDMap[drumStickID].
    /// </summary>
    private List<GameObject> ChickenWingInMachine = new List<GameObject>();
    private List<GameObject> DrumStickInMachine = new List<GameObject>();

    /// <summary>
    /// 1-based id of the next drumstick to leave the machine, advanced each time one lands on the
    /// dish. After two have been placed it is 3, pointing at the third one put in.
    /// </summary>
    private int drumStickID = 1;
    private int chickenWingID = 1;

    /// <summary>
    /// Keyed by allDrumStickCount at insertion (1, 2, 3, ...), so reading with drumStickID takes
    /// pieces first in, first out.
    /// </summary>
    private Dictionary<int, GameObject> DrumStickIDMap = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> ChickenWingIDMap = new Dictionary<int, GameObject>();

	/// <summary>
	/// Machine slots where basket pieces are dropped (within 70 screen units) and where the clip
	/// reloads (within 80).
	/// </summary>
	[HideInInspector]
	public GameObject machineChickenPos = null;
    [HideInInspector]
	public GameObject machineDrumPos = null;
	[HideInInspector]
	public GameObject machineTemplate = null;

	/// <summary>
	/// Label cloned into the order picture, showing "X" plus the ordered piece count.
	/// </summary>
	private UILabel foodCountLable;
	[HideInInspector]
	public UILabel chickenCountLable;
    [HideInInspector]
	public UILabel drumCountLable;
    /// <summary>
    /// The machine count runs 0..5 and the dish count 0..3, and the dish count is reset at Start.
    /// The all-count is the running total ever put in, is not reset here, and supplies the ID map
    /// keys.
    /// </summary>
    private int machineDrumStickCount;
	private int dishDrumStickCount;
	private int allDrumStickCount;

    private int machineChickenWingCount;
	private int dishChickenWingCount;
	private int allChickenWingCount;

    /// <summary>
    /// 1 for drumstick, 2 for chicken wing. It is set by GetCurrFoodID on touch begin and read by
    /// MoveFoodToMachine, MoveFoodToDish and PutInMachine.
    /// </summary>
    private int FoodId;
    private GameObject tmpDrumStickFood;
    private GameObject tmpChickenWingFood;

    /// <summary>
    /// True once the clip has dropped its piece during the current carry, so that repeated OnMoving
    /// frames over the dish place only one piece. It is cleared when the clip reloads at the
    /// machine, goes back, or a new piece enters the machine.
    /// </summary>
    private bool isPutDrumStickToDish;
    private bool isPutChickenWingToDish;
    /// <summary>
    /// Set when a clip goes back with pieces still in the machine. Only then can the RepeatMove
    /// handlers place pieces.
    /// </summary>
    private bool isRepeatMoveFoodToDish;
    /// <summary>
    /// Which kind the dish holds. Either one blocks the other kind, and one of them must be set
    /// before sauce can be poured.
    /// </summary>
    private bool dishIsDrumStick;
    private bool dishIsChickenWing;

    /// <summary>
    /// Limits each dish to one sauce until SetGameState(Start).
    /// </summary>
    private bool isPutSauceToDish;

    /// <summary>
    /// clip01 carries drumsticks and clip02 carries wings. Their colliders are on only while their
    /// machine has a finished piece.
    /// </summary>
    [HideInInspector]
	public GameObject clip = null;
	[HideInInspector]
	public GameObject clip01 = null;
	[HideInInspector]
	public GameObject clip02 = null; 	
    /// <summary>
    /// Shown while the matching machine holds pieces.
    /// </summary>
    [HideInInspector]
	public GameObject bubble01 = null;
    [HideInInspector]
	public GameObject bubble02 = null;
    
    /// <summary>
    /// True between EatFoodBegin and EatFoodEnd. It blocks placing food or sauce on a dish that is
    /// being eaten.
    /// </summary>
    private bool bEatingFood = false;
    
    protected override void SuperAwake()
    {
		base.SuperAwake();
    }
    
    // Use this for initialization
    protected override void SuperStart()
    {
		base.SuperStart();
    }
	
	protected override void InitGame()
	{
		// mRecipe must exist before any SetGameState(Start), which clears it. InitAll wires the
		// basket, bottle and clip handlers before the first dish is cloned.
		base.InitGame();
		
		mRecipe = new Recipe();
		
		InitAll();
		CreateDishByTemplate();
		
		Common.StopSoundEffect("P005:008");
	}
	
	protected override PageNumber GetPageNum()
	{
		return PageNumber.P005;
	}
	
	protected override void OnNotifyTakeoutTheTrashBegin()
	{
		// Resetting to Start clears the recipe and dish counts before the trashed dish is replaced
		// at TakeoutTheTrashEnd.
		base.OnNotifyTakeoutTheTrashBegin();
		
		SetGameState(P005GameState.Start);
	}
	
	protected override void OnNotifyTakeoutTheTrashEnd()
	{
		base.OnNotifyTakeoutTheTrashEnd();
		
		CreateDishByTemplate();
	}
	
	protected override void OnNotifyEatFoodBegin(bool issucceed, Guest guest)
	{
		base.OnNotifyEatFoodBegin(issucceed, guest);
		
		// Stops food and sauce from being placed while the guest eats.
		bEatingFood = true;
	}
	
	protected override void OnNotifyEatFoodEnd(bool issucceed, Guest guest)
	{
		base.OnNotifyEatFoodEnd(issucceed, guest);
		
		// Resets the dish state and clones a new dish before placement is allowed again.
		SetGameState(P005GameState.Start);
		CreateDishByTemplate();
		
		bEatingFood = false;
	}
	
	protected override void OnNotifyGuideStart ()
	{
		base.OnNotifyGuideStart ();
		
		// The tutorial hint points from the first basket drumstick to the machine's drumstick
		// slot.
		LaunchGuideMove(
			WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("basket"),"drumStickMove01"),new Vector3(0.09f,-0.09f,0f),
			machineDrumPos,new Vector3(0.1f,-0.1f,0f),
			0.8f,false);
	}

    protected override void OnNotifyGohome()
    {
		Common.StopSoundEffect("P005:008");
		Common.StopSoundEffect("P005:002");
    }
	
	protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
	{
		// Random.Range(0,5) gives 0..4. Values 0..3 pick a bottle, and 4 lands on the blank entry,
		// meaning no sauce. Entries 5 and 6 are the food sprites.
		string[] sauce = new string[] {"sauceBottle001", "sauceBottle002", "sauceBottle003", "sauceBottle004", "" ,"chickenWing_01", "drumstick_01"};
		
		recipe = new Recipe();
		
		content = new GameObject();
		
		UISprite sprite;

		int current = Random.Range(0,5);
		
		// The tutorial always asks for no sauce and one drumstick.
		if(IsNewbieGuiding())
		{
			current = 4;
		}
		
		if(current != 4)
		{
			sprite = NGUITools.AddSprite(NGUITools.AddChild(content),P005Atlas,sauce[current]);
			sprite.MakePixelPerfect();
			sprite.gameObject.transform.localPosition = new Vector3(10f,1f,0f);
			sprite.gameObject.transform.localScale = new Vector3(0.6f,0.6f,0.6f);

			recipe.Add(sauce[current],1);
		}
		
		// The count label is cloned from FoodCountLabel, and its layer is set to this page's
		// layer.
		GameObject foodCount = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"),"FoodCountLabel");
		this.foodCountLable = (Instantiate(foodCount) as GameObject).GetComponent<UILabel>();
        this.foodCountLable.gameObject.SetActive(true);
		this.foodCountLable.transform.parent = content.transform;
		this.foodCountLable.transform.localPosition = new Vector3(50f,60f,0f);
		this.foodCountLable.gameObject.layer = this.gameObject.layer;
		
        // foodType is 1 (wing) or 2 (drumstick) and foodNum is 1..3. Add is called once per piece,
        // the same way MoveFoodToDish records each placed piece. For example, foodType 1 and
        // foodNum 2 give two Add("chickenWing_01",1) calls and the label "X2".
        int foodType = Random.Range(1,3);
        int foodNum = Random.Range(1,4);
		
		if (IsNewbieGuiding())
		{
			foodType = 2;
			foodNum = 1;
		}
        foodCountLable.text = "X"+foodNum.ToString();
		
        switch (foodType)
        {
            case 1:
                sprite = NGUITools.AddSprite(NGUITools.AddChild(content),P005Atlas,sauce[5]);
			    sprite.MakePixelPerfect();
			    sprite.gameObject.transform.localPosition = new Vector3(-20f,60f,0f);
                switch (foodNum)
                {
                    case 1:
                        recipe.Add("chickenWing_01",1);
                        break;
                    case 2:
                        recipe.Add("chickenWing_01",1);
                        recipe.Add("chickenWing_01",1);
                        break;
                    case 3:
                        recipe.Add("chickenWing_01",1);
                        recipe.Add("chickenWing_01",1);
                        recipe.Add("chickenWing_01",1);
                        break;
                }
                break;
            case 2:
                sprite = NGUITools.AddSprite(NGUITools.AddChild(content),P005Atlas,sauce[6]);
			    sprite.MakePixelPerfect();
			    sprite.gameObject.transform.localPosition = new Vector3(-20f,60f,0f);
                switch (foodNum)
                {
                    case 1:
                        recipe.Add("drumstick_01",1);
                        break;
                    case 2:
                        recipe.Add("drumstick_01",1);
                        recipe.Add("drumstick_01",1);
                        break;
                    case 3:
                        recipe.Add("drumstick_01",1);
                        recipe.Add("drumstick_01",1);
                        recipe.Add("drumstick_01",1);
                        break;
                }
                break;
        }
		
		
		scale = 0.6f;
	}
	
	// Event Handler
	protected bool OnDishMoving(DragObject obj, Vector2 delta)
	{
		// An empty dish (Start) does nothing when dragged. Once it holds food or sauce it is
		// offered to EatFood, and if EatFood returns true the eating events take over from here.
		if( mGameState == P005GameState.PutSauceInDish ||
			mGameState == P005GameState.PutFoodInDish	)
		{	
			if( EatFood(obj, mRecipe) == true )
			{	
				//Effect is manage by eat food event.
				return true;
			}
			else	//Eat failed
			{
				//Means put it to trush
				TakeoutTheTrash(obj);
			}
		}

        // The clips cannot be used while the dish is dragged. OnDishGoBack and
        // CreateDishByTemplate enable them again.
        clip01.GetComponent<DragItem>().enabled = false;
        clip02.GetComponent<DragItem>().enabled = false;
		return false;
	}
	
	protected bool OnDishGoBack(DragObject obj)
	{
        clip01.GetComponent<DragItem>().enabled = true;
        clip02.GetComponent<DragItem>().enabled = true;
		return false;
	}
	
	protected void InitAll()
	{		
		// get all objects
		mDish = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("desk"), "dish").GetComponent<DragObject>();
		// Basket pieces are named chickenMove01..05 and drumStickMove01..05. Touch begin records
		// the kind, and every drag frame checks whether the piece is over the machine.
		for (int i = 1; i <= 5; i++)
        {
		    mChickenWing.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("basket"), "chickenMove0" + i).GetComponent<DragItem>());
            mDrumStick.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("basket"), "drumStickMove0" + i).GetComponent<DragItem>());

            mChickenWing[i-1].OnMoving += MoveFoodToMachine;
            mChickenWing[i-1].OnTouchBegin += GetCurrFoodID;
            mDrumStick[i-1].OnTouchBegin += GetCurrFoodID;
            mDrumStick[i - 1].OnMoving += MoveFoodToMachine;
           
        }
		
		for(int i = 1; i <= 4; i++)
		{
			mSauceBottle.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bottle"), "0"+i).GetComponent<DragItem>());
			mSauceBottle[i-1].OnMoving += OnSauceBottleMoving;
		}
        // Touching a clip also sets FoodId through its sprite name. Their colliders stay off until
        // PutInMachine finishes a piece.
        clip01.GetComponent<DragItem>().OnTouchBegin += GetCurrFoodID;
        clip02.GetComponent<DragItem>().OnTouchBegin += GetCurrFoodID;
        clip01.GetComponent<BoxCollider>().enabled = false;
        clip02.GetComponent<BoxCollider>().enabled = false;

        // Render queue 3010 sets the draw order of the bubbles.
        bubble01.AddComponent<RenderQueueAdjust>().GetComponent<RenderQueueAdjust>().RenderQueue = 3010;
        bubble02.AddComponent<RenderQueueAdjust>().GetComponent<RenderQueueAdjust>().RenderQueue = 3010;
	}
	/// <summary>
	/// Maps the touched sprite to FoodId: the basket sprites and the loaded clip sprites
	/// "clip001"/"clip002". Any other name, such as the empty "clip", leaves FoodId unchanged.
	/// </summary>
	protected bool GetCurrFoodID(DragObject obj)
    {
        DragItem item = obj as DragItem;
        switch (item.TouchSpriteName)
        {
            case "drumstick":
                FoodId = 1;
                break;
            case "chickenWing":
                FoodId = 2;
                break;
            case "clip001":
                FoodId = 1;
                break;
            case "clip002":
                FoodId = 2;
                break;
        }
        return false;
    }
    /// <summary>
    /// Runs on every drag frame of a basket piece. Within 70 screen units of the matching slot, and
    /// with fewer than five already there, it clones the piece into the machine and sends the
    /// basket piece back. For the first drumstick, allDrumStickCount becomes 1, giving map key 1
    /// and list index 0, which drumStickID 1 then reads.
    /// </summary>
    protected bool MoveFoodToMachine(DragObject obj, Vector2 delta)
    {
        DragItem item = obj as DragItem;
        switch (FoodId)
        {
            case 1:
                if (item.IsTriggerPointsInCircularRegionByScreenCoord(machineDrumPos, 70))
                {
                    if (machineDrumStickCount < 5)
                    {
                        tmpDrumStickFood = CloneAndRestoreDragItem(item);
                        StartCoroutine(PutInMachine(tmpDrumStickFood, machineDrumPos, "drumstick_01"));
                        machineDrumStickCount++;
                        allDrumStickCount++;

                        drumCountLable.text = "X" + machineDrumStickCount.ToString();
                        DrumStickInMachine.Add(tmpDrumStickFood);

                        // Removing each handler before adding it keeps it subscribed once, even
                        // though this runs on every drop, because removing a handler that is not
                        // attached does nothing.
                        clip01.GetComponent<DragItem>().OnMoving -= MoveFoodToDish;
                        clip01.GetComponent<DragItem>().OnMoving -= RepeatMoveDrumStickToDish;
                        clip01.GetComponent<DragItem>().OnTouchBegin -= StartClick01Clip;
                        clip01.GetComponent<DragItem>().OnGoBack -= Clip01GoBack;
                        clip01.GetComponent<DragItem>().OnMoving += MoveFoodToDish;
                        clip01.GetComponent<DragItem>().OnMoving += RepeatMoveDrumStickToDish;
                        clip01.GetComponent<DragItem>().OnTouchBegin += StartClick01Clip;
                        clip01.GetComponent<DragItem>().OnGoBack += Clip01GoBack;

                        DrumStickIDMap.Add(allDrumStickCount,tmpDrumStickFood);
                        isPutDrumStickToDish = false;
                        // The count is at least 1 after the increment, so the bubble is shown.
                        if (machineDrumStickCount > 0)
                        {
                            bubble01.SetActive(true);
                        }
                        else
                        {
                            bubble01.SetActive(false);
                        }
                    }
                }
                break;
            case 2:
                if (item.IsTriggerPointsInCircularRegionByScreenCoord(machineChickenPos, 70))
                {
                    if (machineChickenWingCount < 5)
                    {
                        tmpChickenWingFood = CloneAndRestoreDragItem(item);
                        StartCoroutine(PutInMachine(tmpChickenWingFood, machineChickenPos, "chickenWing_01"));
                        machineChickenWingCount++;
                        allChickenWingCount++;

                        chickenCountLable.text ="X"+ machineChickenWingCount.ToString();
                        ChickenWingInMachine.Add(tmpChickenWingFood);

                        clip02.GetComponent<DragItem>().OnMoving -= MoveFoodToDish;
                        clip02.GetComponent<DragItem>().OnMoving -= RepeatMoveChickenWingToDish;
                        clip02.GetComponent<DragItem>().OnTouchBegin -= StartClick02Clip;
                        clip02.GetComponent<DragItem>().OnGoBack -= Clip02GoBack;
                        clip02.GetComponent<DragItem>().OnMoving += MoveFoodToDish;
                        clip02.GetComponent<DragItem>().OnMoving += RepeatMoveChickenWingToDish;
                        clip02.GetComponent<DragItem>().OnTouchBegin += StartClick02Clip;
                        clip02.GetComponent<DragItem>().OnGoBack += Clip02GoBack;

                        ChickenWingIDMap.Add(allChickenWingCount, tmpChickenWingFood);
                        isPutChickenWingToDish = false;
                        if (machineChickenWingCount > 0)
                        {
                            bubble02.SetActive(true);
                        }
                        else
                        {
                            bubble02.SetActive(false);
                        }
                    }
                }
                break;
        }
        return false;
    }
    /// <summary>
    /// Runs on the clip's drag frames. Near the dish (100 units) and not during eating, the next
    /// machine piece moves onto the dish into slot number dishCount. Nothing is added once sauce is
    /// on.
    /// </summary>
    protected bool MoveFoodToDish(DragObject obj, Vector2 delta)
    {
        DragItem item = obj as DragItem;

		if( mGameState == P005GameState.PutSauceInDish)
		{
			return false;
		}
		
        if (!bEatingFood && item.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100))
        {
            switch (FoodId)
            {
                case 1:
                    if (dishDrumStickCount < 3 && machineDrumStickCount > 0)
                    {
                        // A dish holds only one kind of food.
                        if (dishIsChickenWing)
                        {
                            break;
                        }
                        dishIsDrumStick = true;
                        // Places at most one piece per carry. The machine copy was hidden by
                        // StartClick01Clip, so the placed copy is activated here.
                        if (!isPutDrumStickToDish)
                        {
                            DrumStickIDMap[drumStickID] = FoodToDish(DrumStickIDMap[drumStickID]);
                            PutInDish(DrumStickIDMap[drumStickID], dishDrumStickCount);
                            DrumStickIDMap[drumStickID].SetActive(true);
                            machineDrumStickCount--;
                            dishDrumStickCount++;
                            drumCountLable.text = "X" + machineDrumStickCount.ToString();
                            isPutDrumStickToDish = true;
                            drumStickID++;
                            // The empty clip sprite also stops GetCurrFoodID from changing FoodId
                            // while the clip is empty.
                            obj.gameObject.GetComponent<UISprite>().spriteName = "clip";
                            if (machineDrumStickCount <= 0)
                            {
                                clip01.GetComponent<BoxCollider>().enabled = false;
                            }

                            // Records the piece so EatFood can compare it with the order.
                            mRecipe.Add("drumstick_01", 1);
                        }
                        if (machineDrumStickCount > 0)
                        {
                            bubble01.SetActive(true);
                        }
                        else
                        {
                            bubble01.SetActive(false);
                        }
                        // Stops the P005:002 sound when, after this placement, one piece of each
                        // kind is left in the machine.
                        if (machineDrumStickCount == 1 && machineChickenWingCount == 1 && Common.IsPlaySoundEffect("P005:002"))
                        {
                            Common.StopSoundEffect("P005:002");
                        }
						SetGameState(P005GameState.PutFoodInDish);

						// In the tutorial, the next hint points from the dish to the waiting
						// guest's mouth.
						if(IsNewbieGuiding())
						{
							LaunchGuideMove(
								mDish.gameObject,new Vector3(0.01f,0f,0f),
								QueryReadyGuest().MouthLocation,new Vector3(0.1f,-0.08f,0f),
								new Vector3(-0.05f,0.05f,0f),
								0.6f,false);
						}
                    }
                    break;
                case 2:
                    // Same steps as the drumstick case, except the once-per-carry flag is checked
                    // before the capacity and kind checks.
                    if (!isPutChickenWingToDish)
                    {
                        if (dishChickenWingCount < 3 && machineChickenWingCount > 0)
                        {
                            if (dishIsDrumStick)
                            {
                                break;
                            }
                            dishIsChickenWing = true;
                            ChickenWingIDMap[chickenWingID] = FoodToDish(ChickenWingIDMap[chickenWingID]);
                            PutInDish(ChickenWingIDMap[chickenWingID], dishChickenWingCount);

                            ChickenWingIDMap[chickenWingID].SetActive(true);
                            machineChickenWingCount--;
                            dishChickenWingCount++;
                            chickenCountLable.text ="X"+ machineChickenWingCount.ToString();
                            isPutChickenWingToDish = true;
                            chickenWingID++;
                            obj.gameObject.GetComponent<UISprite>().spriteName = "clip";
                            if (machineChickenWingCount <= 0)
                            {
                                clip02.GetComponent<BoxCollider>().enabled = false;
                            }

                            mRecipe.Add("chickenWing_01", 1);

                            if (machineChickenWingCount > 0)
                            {
                                bubble02.SetActive(true);
                            }
                            else
                            {
                                bubble02.SetActive(false);
                            }

                            if (machineDrumStickCount == 1 && machineChickenWingCount == 1 && Common.IsPlaySoundEffect("P005:002"))
                            {
                               Common.StopSoundEffect("P005:002");
                            }
							SetGameState(P005GameState.PutFoodInDish);
                        }
                    }
                    break;
            }
        }
        return false;
    }
    /// <summary>
    /// A second OnMoving handler on clip01, subscribed after MoveFoodToDish, that lets one drag
    /// carry several pieces. It stops when the dish is full, the machine is empty or the dish holds
    /// wings.
    /// </summary>
    protected bool RepeatMoveDrumStickToDish(DragObject obj, Vector2 delta)
    {
        DragItem item = obj as DragItem;

		if( mGameState == P005GameState.PutSauceInDish || bEatingFood )
		{
			return false;
		}
		
        if (dishDrumStickCount >= 3 || machineDrumStickCount <= 0)
        {
            return false;
        }
        
        if (dishIsChickenWing)
        {
            return false;
        }
        
        // Touching the machine again (within 80 units) reloads the clip, clears the carry flag and
        // hides the next machine piece, because the clip now shows it.
        if (item.IsTriggerPointsInCircularRegionByScreenCoord(machineDrumPos, 80))
        {
            obj.gameObject.GetComponent<UISprite>().spriteName = "clip001";
            isPutDrumStickToDish = false;
            DrumStickInMachine[drumStickID - 1].SetActive(false);
            if (machineDrumStickCount == 1 && machineChickenWingCount == 0 && Common.IsPlaySoundEffect("P005:002"))
            {
                Common.StopSoundEffect("P005:002");
            }
        }
        // Only after a clip has gone back once can this branch place the reloaded piece, and only
        // when MoveFoodToDish has not already done so this carry.
        if (isRepeatMoveFoodToDish && item.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 80))
        {
            obj.gameObject.GetComponent<UISprite>().spriteName = "clip";
            if (!isPutDrumStickToDish)
            {
                DrumStickIDMap[drumStickID] = FoodToDish(DrumStickIDMap[drumStickID]);
                PutInDish(DrumStickIDMap[drumStickID], dishDrumStickCount);
                DrumStickIDMap[drumStickID].SetActive(true);
                machineDrumStickCount--;
                dishDrumStickCount++;
                drumCountLable.text = "X" + machineDrumStickCount.ToString();

                drumStickID++;
				
				SetGameState(P005GameState.PutFoodInDish);
            }
            dishIsDrumStick = true;
        }
        return false;
    }
    /// <summary>
    /// Wing counterpart of RepeatMoveDrumStickToDish, driven by the wing counters, chickenWingID
    /// and the chicken slot.
    /// </summary>
    protected bool RepeatMoveChickenWingToDish(DragObject obj, Vector2 delta)
    {
        DragItem item = obj as DragItem;

		if( mGameState == P005GameState.PutSauceInDish || bEatingFood )
		{
			return false;
		}
			
        if (dishChickenWingCount >= 3 || machineChickenWingCount <= 0)
        {
            return false;
        }
        
        if (dishIsDrumStick)
        {
            return false;
        }
        
        if (item.IsTriggerPointsInCircularRegionByScreenCoord(machineChickenPos, 80))
        {
            obj.gameObject.GetComponent<UISprite>().spriteName = "clip002";
            isPutChickenWingToDish = false;
            ChickenWingInMachine[chickenWingID - 1].SetActive(false);
            if (machineDrumStickCount == 0 && machineChickenWingCount == 1 && Common.IsPlaySoundEffect("P005:002"))
            {
                Common.StopSoundEffect("P005:002");
            }
        }
        if (isRepeatMoveFoodToDish && item.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 80))
        {
            obj.gameObject.GetComponent<UISprite>().spriteName = "clip";
            if (!isPutChickenWingToDish)
            {
                ChickenWingIDMap[chickenWingID] = FoodToDish(ChickenWingIDMap[chickenWingID]);
                PutInDish(ChickenWingIDMap[chickenWingID], dishChickenWingCount);
                ChickenWingIDMap[chickenWingID].SetActive(true);
                machineChickenWingCount--;
                dishChickenWingCount++;
                chickenCountLable.text = "X" + machineChickenWingCount.ToString();
                chickenWingID++;
				
				SetGameState(P005GameState.PutFoodInDish);
            }
            dishIsChickenWing = true;
        }
        return false;
    }
    /// <summary>
    /// On touch, the next machine piece (index drumStickID-1) is hidden so it looks picked up by
    /// the clip. The bubble is hidden when it was the last one.
    /// </summary>
    protected bool StartClick01Clip(DragObject obj)
    {
        if (machineDrumStickCount <= 0)
        {
            return false;
        }
        DrumStickInMachine[drumStickID-1].SetActive(false);
        if (machineDrumStickCount == 1)
        {
            bubble01.SetActive(false);
        }
        if (machineDrumStickCount == 1 && machineChickenWingCount == 0 && Common.IsPlaySoundEffect("P005:002"))
        {
            Common.StopSoundEffect("P005:002");
        }
        return false;
    }

    /// <summary>
    /// Wing counterpart of StartClick01Clip.
    /// </summary>
    protected bool StartClick02Clip(DragObject obj)
    {
        if (machineChickenWingCount <= 0)
        {
            return false;
        }
        ChickenWingInMachine[chickenWingID - 1].SetActive(false);
        if (machineChickenWingCount == 1)
        {
            bubble02.SetActive(false);
        }
        if (machineDrumStickCount == 0 && machineChickenWingCount == 1 && Common.IsPlaySoundEffect("P005:002"))
        {
            Common.StopSoundEffect("P005:002");
        }
        return false;
    }

    /// <summary>
    /// When clip01 returns, the piece at drumStickID-1 is shown again. If a piece was placed, the
    /// id has moved on and this shows the following piece; otherwise it re-shows the one hidden on
    /// touch. It also arms the repeat handlers and clears the carry flag.
    /// </summary>
    protected bool Clip01GoBack(DragObject obj)
    {
        if (machineDrumStickCount <= 0)
        {
            return false;
        }
        DrumStickInMachine[drumStickID - 1].SetActive(true);
        isRepeatMoveFoodToDish = true;
        isPutDrumStickToDish = false;
        if (machineDrumStickCount >= 1)
        {
            bubble01.SetActive(true);
            if (!Common.IsPlaySoundEffect("P005:002"))
            {
                Common.PlaySoundEffect("P005:002");
            }
        }
        return false;
    }

    /// <summary>
    /// Wing counterpart of Clip01GoBack.
    /// </summary>
    protected bool Clip02GoBack(DragObject obj)
    {
        if (machineChickenWingCount <= 0)
        {
            return false;
        }
        ChickenWingInMachine[chickenWingID - 1].SetActive(true);
        isRepeatMoveFoodToDish = true;
        isPutChickenWingToDish = false;
        if (machineChickenWingCount >= 1)
        {
            bubble02.SetActive(true);
            if (!Common.IsPlaySoundEffect("P005:002"))
            {
                Common.PlaySoundEffect("P005:002");
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the piece next to the dish container and copies the container's local transform. This
    /// gives PutInDish's tween its starting point, and the same object is returned.
    /// </summary>
    protected GameObject FoodToDish(GameObject go)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
        go.transform.parent =container.transform.parent;
        go.transform.localScale = container.transform.localScale;
        go.transform.localRotation = container.transform.localRotation;
        go.transform.localPosition = container.transform.localPosition;
        return go;
    }
	
	/// <summary>
	/// Pouring needs food on the dish, no eating in progress, no sauce yet, and the bottle within
	/// 100 units of the dish. Bottle "02" adds "sauceBottle002", matching the order names, and
	/// later uses sprite "sauce002".
	/// </summary>
	protected bool OnSauceBottleMoving(DragObject obj, Vector2 delta)
	{
		DragItem item = obj as DragItem;
		if(dishIsDrumStick == true || dishIsChickenWing == true)
        {
		    if(bEatingFood == false && isPutSauceToDish == false && item.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100))
		    {
			    //Disable dish
			    mDish.enabled = false;
			    // Dish and bottle stay undraggable until the pour animation ends, and then the
			    // bottle is sent back.
			    item.enabled = false;
			    item.RemoveEventFocus();
			
			    //add to recipe
			    mRecipe.Add("sauceBottle0"+item.gameObject.name,1);
			
			    //Add Sauce
			    SetGameState(P005GameState.PutSauceInDish);
			    isPutSauceToDish = true;
			    AddSauceToDish(item.gameObject,delegate{
				    mDish.enabled = true;
				    item.enabled = true;
				
                    item.GoBack(true);		
				});
			
			    return true;
		    }
        }
		return false;
	}	
    /// <summary>
    /// Copies the dragged piece into the same parent with the same local transform. The copy loses
    /// its DragObject and Collider so it cannot be dragged, and it starts at alpha 0.1.
    /// </summary>
    protected GameObject CloneAndRestoreDragItem(DragItem obj)
    {
        GameObject dup = Instantiate(obj.gameObject) as GameObject;
        dup.transform.parent = obj.transform.parent;
        dup.transform.localScale = obj.transform.localScale;
        dup.transform.localRotation = obj.transform.localRotation;
        dup.transform.localPosition = obj.transform.localPosition;

        Destroy(dup.GetComponent<DragObject>());
        Destroy(dup.GetComponent<Collider>());

        // The basket original is sent back with GoBack, its sprite tweens are killed and its alpha
        // is set to GobackSpriteAlpha, so the basket looks the same after each drop.
        obj.GoBack(0f, 0f, true);

        UISprite sprite = dup.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.alpha = 0.1f;
        }
        sprite = obj.GetComponent<UISprite>();
        if (sprite != null)
        {
            HOTween.Kill(sprite);
            sprite.alpha = obj.GobackSpriteAlpha;
        }
        return dup;
    }
    /// <summary>
    /// StartCoroutine runs this up to its first yield at once, before the caller increments the
    /// count, so x uses the count before the drop. Drumsticks sit at count*8-10 (first -10, fifth
    /// 22) and wings at count*10-50 (-50 to -10). The integer Random.Range excludes its maximum, so
    /// rotations are 45..134 and 10..59 degrees. FoodId is read before the yield.
    /// </summary>
    protected IEnumerator PutInMachine(GameObject go, GameObject pos, string name)
    {
        go.transform.parent = pos.transform;
        switch (FoodId)
        {
            case 1:
                var param = new TweenParms();
                param.Prop("localPosition", new Vector3(machineDrumStickCount * 8 - 10, -5, -1));
                param.Prop("localScale", Vector3.one);
                param.Prop("localRotation", new Vector3(0, 0, Random.Range(45, 135)));

                HOTween.To(go.transform, 0.2f, param);

                var param1 = new TweenParms();
                param1.Prop("alpha", 0.8f);
                param1.OnComplete(delegate
                {
                });
                HOTween.To(go.GetComponent<UISprite>(), 2f, param1);

                // The piece is drawn at depth -1 with alpha 0.5 while its alpha tween heads to
                // 0.8.
                UISprite sprite = go.GetComponent<UISprite>();
                if (sprite != null)
                {
                    sprite.depth = -1;
                    sprite.alpha = 0.5f;
                }

				LaunchGuideWaiting();
				
                if (!Common.IsPlaySoundEffect("P005:002"))
                {
                    Common.PlaySoundEffect("P005:002");
                }
                // After two seconds the sprite becomes the ready name and the clip collider turns
                // on; only now can the piece be picked up.
                yield return new WaitForSeconds(2f);
                sprite.spriteName = name;
                clip01.GetComponent<BoxCollider>().enabled = true;
				
				// The tutorial hint then points from the machine to the dish.
				LaunchGuideMove(machineDrumPos,new Vector3(0.03f,-0.08f,0f),mDish.gameObject,new Vector3(0.06f,-0.05f,0f),new Vector3(-0.05f,0.03f,0f),0.8f,false);
		
                break;
            case 2:
                var param2 = new TweenParms();
                // Same layout for wings, using the wing count and a different offset and angle
                // range.
                param2.Prop("localPosition", new Vector3(machineChickenWingCount * 10 - 50, -6, -1));
                param2.Prop("localScale", Vector3.one);
                param2.Prop("localRotation", new Vector3(0, 0, Random.Range(10, 60)));

                HOTween.To(go.transform, 0.2f, param2);

                var param3 = new TweenParms();
                param3.Prop("alpha", 0.8f);
                param3.OnComplete(delegate
                {
                });
                HOTween.To(go.GetComponent<UISprite>(), 2f, param3);

                UISprite sprite1 = go.GetComponent<UISprite>();
                if (sprite1 != null)
                {
                    sprite1.depth = -1;
                    sprite1.alpha = 0.5f;
                }
                if (!Common.IsPlaySoundEffect("P005:002"))
                {
                    Common.PlaySoundEffect("P005:002");
                }
                yield return new WaitForSeconds(2f);
                sprite1.spriteName = name;
                // Turns clip02's collider on once the wing is ready.
                clip02.GetComponent<BoxCollider>().enabled = true;
                break;
        }
    }
	
	/// <summary>
	/// Parents the piece to the container and tweens it to a slot over 0.2 seconds. Callers pass
	/// the dish count before incrementing it, which is 0..2 since the dish holds at most three.
	/// Slot 0 is (0,8), slot 1 is (40,3) and slot 2 is (-15,0). A count outside 0..3 sets no
	/// position, only scale and rotation.
	/// </summary>
	protected void PutInDish(GameObject go, int count)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
        go.transform.parent = container.transform;

        var param = new TweenParms();

        switch (count)
        {
            case 0:
                float temp = count * 20;
                param.Prop("localPosition", new Vector3(temp, count * 3 + 8, 0f));
                break;
            case 1:
                temp = count * 20 + 20;
                param.Prop("localPosition", new Vector3(temp, count * 3, 0f));
                break;
            case 2:
                temp = count * 20 - 55;
                param.Prop("localPosition", new Vector3(temp, count * 3 - 6, 0f));
                break;
            case 3:
                temp = count * 20 - 10;
                param.Prop("localPosition", new Vector3(temp, count * 3, 0f));
                break;
        }
        param.Prop("localScale", Vector3.one);
        param.Prop("localRotation", new Vector3(0f, 0f, 0f));
        param.OnComplete(delegate
        {
            Common.PlaySoundEffect("general:put");
        });

        HOTween.To(go.transform, 0.2f, param);
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null)
        {
            // Depth 1 and full alpha draw the placed piece at full opacity, above the pieces still
            // in the machine.
            sprite.depth = 1;
            sprite.alpha = 1f;
        }
    }

    /// <summary>
    /// Clones the desk template dish, while the template itself stays hidden. The clone is wired to
    /// the serve and go-back handlers and grows from 0.1 scale to the template scale with
    /// EaseOutBack over 0.3 seconds.
    /// </summary>
    protected void CreateDishByTemplate()
    {
		GameObject template = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("desk"), "dish");
        mDish = (Instantiate(template) as GameObject).GetComponent<DragObject>();
		mDish.OnMoving += OnDishMoving;
		mDish.OnGoBack += OnDishGoBack;
		mDish.transform.parent = template.transform.parent;
		mDish.transform.localScale = Vector3.one * 0.1f;
		mDish.transform.localRotation = template.transform.localRotation;
		mDish.transform.localPosition = template.transform.localPosition;
		mDish.gameObject.SetActive(true);
		
		// Dragging stays off until the pop-in tween completes, so the dish cannot be grabbed
		// mid-animation.
		mDish.enabled = false;
		
		TweenParms param = new TweenParms();
		param.Prop("localScale", template.transform.localScale);
		param.OnComplete( delegate{
			
			mDish.enabled = true;
		});
		param.Ease(EaseType.EaseOutBack);
		
		HOTween.To(mDish.transform, 0.3f, param);
		
		//back to init state
        clip01.GetComponent<DragItem>().enabled = true;
        clip02.GetComponent<DragItem>().enabled = true;
    }
	
	/// <summary>
	/// Tweens the bottle for 0.3 seconds to a point offset from the container and tilts it -160
	/// degrees. Then it clones sauceTemplate into the container, scales it from 0.08 to 1 over 0.2
	/// seconds and fades it in over 0.3 seconds, after which oncompleted runs.
	/// </summary>
	protected void AddSauceToDish(GameObject bottle, TweenDelegate.TweenCallback oncompleted)
	{
		
		GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
		
		TweenParms param = new TweenParms();
		param.Prop("position",container.transform.position + new Vector3(-0.1f,0.25f,0f));
		param.Prop("localRotation",new Vector3(0f,0f,-160f));
		param.OnComplete(delegate{
			GameObject sauceTemplate = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "sauceTemplate");
			GameObject sauce = (Instantiate(sauceTemplate) as GameObject);
			sauce.transform.parent = container.transform;
			sauce.transform.localPosition = new Vector3(0,0,0);
			sauce.transform.localScale = Vector3.one * 0.08f;
			sauce.transform.localRotation = Quaternion.identity;
			sauce.SetActive(true);
			UISprite sauceSprite = sauce.GetComponent<UISprite>();
			if(sauceSprite != null)
			{
				Common.PlaySoundEffect("P005:005");
				
				sauceSprite.spriteName = "sauce0"+bottle.name;
				// The depth is the dish depth plus the container's child count, so the sauce draws
				// above the pieces already there.
				sauceSprite.depth = mDish.GetComponent<UISprite>().depth + container.transform.childCount;
				sauceSprite.alpha = 0f;
					
				TweenParms scaleParam = new TweenParms();
				scaleParam.Prop("localScale", Vector3.one);
				HOTween.To(sauceSprite.transform, 0.2f, scaleParam);
				
				param = new TweenParms();
				param.Prop("alpha",1f);
				// oncompleted is chained here, so it runs only when the sauce clone has a
				// UISprite.
				param.OnComplete(oncompleted);
				HOTween.To(sauceSprite,0.3f,param);
			}
		});
		
		HOTween.To(bottle.transform,0.3f,param);
	}
	
	public enum P005GameState{
		Start,
		PutFoodInDish,
		PutSauceInDish,
	}
	
	/// <summary>
	/// Start clears the recipe, dish counts and dish flags, and sets the clip colliders by whether
	/// the machine still has pieces, which stay available for the next dish. The other states only
	/// record themselves.
	/// </summary>
	private void SetGameState(P005GameState state)
	{
		switch(state)
		{
			case P005GameState.Start:
				mRecipe.Clear();
				dishDrumStickCount = 0;
                dishChickenWingCount = 0;
                if (machineDrumStickCount == 0)
                {
                    clip01.GetComponent<BoxCollider>().enabled = false;
                }
                if (machineChickenWingCount == 0)
                {
                     clip02.GetComponent<BoxCollider>().enabled = false;
                }

                if (machineDrumStickCount > 0)
                {
                    clip01.GetComponent<BoxCollider>().enabled = true;
                }
                if (machineChickenWingCount > 0)
                {
                    clip02.GetComponent<BoxCollider>().enabled = true;
                }
                dishIsChickenWing = false;
                dishIsDrumStick = false;
                isPutSauceToDish = false;
				break;
			case P005GameState.PutFoodInDish:
				break;
			case P005GameState.PutSauceInDish:
				break;
		}	
		mGameState = state;
	}
}
