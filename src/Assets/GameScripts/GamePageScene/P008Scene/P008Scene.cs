/*
 * Runs a chocolate-making page. The player drops a small chocolate into a pan to melt it, places
 * one of six moulds in a dish, pours the pan into the dish, adds one of four seasonings, and then
 * drags the finished dish to a guest or to the trash. Each draggable target's OnMoving and
 * OnGoBack events are wired to handlers here. A handler acts when the dragged item's trigger
 * points enter a circle around the target: it starts HOTween animations and locks the items
 * involved until the tween callback unlocks them and registers the next step's handler. Shared
 * flags and the IDs ChocolateID, MouldID and SeasonID decide which step may run, and each step
 * adds a key such as "mould001", "chocolate2" or "seasoning_placed_001" to mRecipe, in the same
 * format OnNotifyShowRecipe uses for the order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Holoville.HOTween;
using Spine;
using Holoville.HOTween.Core;

public class P008Scene : PBase
{
	/// <summary>
	/// Atlas holding the chocolate and seasoning sprites that OnNotifyShowRecipe draws for the
	/// order.
	/// </summary>
	public UIAtlas P008Atlas;
        
    /// <summary>
    /// Start while the dish is being assembled; Completed once a seasoning has been poured, which
    /// makes OnDishMoving offer the dish to a guest.
    /// </summary>
    protected P008GameState mGameState;
    /// <summary>
    /// Keys collected while assembling, in the order recipe's key format; cleared when a mould is
    /// placed and on every return to Start.
    /// </summary>
    protected Recipe mRecipe;
    /// <summary>
    /// First the scene's own dish found in InitAll, then replaced by each clone
    /// CreateDishByTemplate makes; handlers always act on the current clone.
    /// </summary>
    protected DragObject mDish;
    protected DragItem mSmallChocolateA;
    protected DragItem mSmallChocolateB;

	/// <summary>
	/// The current pan clone from CreatePanByTemplate; InitAll reads it before CreatePanByTemplate
	/// first runs, so it must already hold an object by then.
	/// </summary>
	[HideInInspector]
    public DragItem mPan;
	
	/// <summary>
	/// Template that CreatePanByTemplate clones for each new pan.
	/// </summary>
	[HideInInspector]
    public GameObject pan;
	
	/// <summary>
	/// 1 for the dark chocolate (sprite chocolateA002), 2 for the white one (chocolateB002);
	/// selects the list in ChocolateIDMap and the "chocolate" recipe key.
	/// </summary>
	private int ChocolateID;
    /// <summary>
    /// Parsed from the mould object's name, so "03" gives 3; the chocolate piece lists are indexed
    /// with MouldID - 1.
    /// </summary>
    private int MouldID;
    /// <summary>
    /// Parsed from the bottle's name, "01" to "04"; selects the particle effect, the season sprite
    /// at SeasonID - 1 and the recipe key.
    /// </summary>
    private int SeasonID;
    /// <summary>
    /// The four seasoning bottles, in name order 01 to 04.
    /// </summary>
    private List<DragItem> mSeasoning = new List<DragItem>();
    /// <summary>
    /// The six moulds, in name order 01 to 06; disabled while the dish is dragged or chocolate is
    /// being poured.
    /// </summary>
    private List<DragItem> mMould = new List<DragItem>();
	
    [HideInInspector]
    public GameObject c1;
    [HideInInspector]
    public GameObject c2;
	
	private List<GameObject> dishMould = new List<GameObject>();
    /// <summary>
    /// Chocolate pieces in mould order; WaitInstantiate clones the right one into the dish.
    /// </summary>
    private List<GameObject> whiteChocolate = new List<GameObject>();
    private List<GameObject> greyChocolate = new List<GameObject>();
    private List<GameObject> season = new List<GameObject>();
    /// <summary>
    /// Maps ChocolateID to its piece list, so ChocolateIDMap[2][0] is the white piece for mould 01.
    /// </summary>
    private Dictionary<int, List<GameObject>> ChocolateIDMap = new Dictionary<int, List<GameObject>>();
	
	/// <summary>
	/// The mould copy that was in the dish before currMould; OnMouldGoBack fades and destroys it
	/// once a new mould replaces it.
	/// </summary>
	private GameObject preMould;
    private GameObject currMould;

    /// <summary>
    /// OnChocolateGoBack fades and destroys preChocolate whenever it holds an object.
    /// </summary>
    private GameObject preChocolate;
    private GameObject currChocolate;

    private GameObject tmpPan; 

    /// <summary>
    /// Set as soon as a chocolate starts melting, so a second chocolate is refused and the pan may
    /// be poured or trashed; cleared after pouring and by CreatePanByTemplate.
    /// </summary>
    private bool isHasChocolateInPan;
    /// <summary>
    /// Set once a mould is in the dish; needed before pouring and cleared by SetGameState(Start).
    /// </summary>
    private bool isHasMouldInDish;
    /// <summary>
    /// Set when the pour finishes; from then on mould changes are refused and seasonings may be
    /// poured.
    /// </summary>
    private bool isChocolateReady;

    /// <summary>
    /// Guards so each handler is added only once: MoveChocolateToDish on the pan,
    /// MoveSeasoningToDish on every bottle.
    /// </summary>
    private bool isRegMoveChocolateToDish;
    private bool isRegMoveSeasonToDish;
    /// <summary>
    /// Which object the last trash drag came from; read after trashing and after eating to decide
    /// whether the dish, the pan or both are rebuilt.
    /// </summary>
    private bool isTakeOutTheDish;
    private bool isTakeOutThePan;

    /// <summary>
    /// Spine animation names chosen by chocolate colour: the thaw animation plays while melting,
    /// the out animation while pouring.
    /// </summary>
    private string currThawName;
    private string currOutName;

    public enum P008GameState
    {
        Start,
        Completed,
    };

	protected override void SuperAwake()
	{
		base.SuperAwake();
	}
	
    protected override void SuperStart()
    {
        base.SuperStart();
    }

    /// <summary>
    /// Builds the round: InitAll caches scene objects and wires the chocolate, seasoning and mould
    /// handlers, then the dish and pan are cloned from their templates, so the player always drags
    /// fresh copies.
    /// </summary>
    protected override void InitGame()
	{
		base.InitGame();
        mRecipe = new Recipe();
        this.InitAll();
        this.CreateDishByTemplate();
        this.CreatePanByTemplate();
	}

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P008;
    }

    protected override void OnNotifyTakeoutTheTrashBegin()
    {
        base.OnNotifyTakeoutTheTrashBegin();
    }

    /// <summary>
    /// Rebuilds whatever was thrown away: a trashed dish first resets the state to Start, clearing
    /// the recipe and flags, before a new dish pops in; a trashed pan only needs a new pan.
    /// </summary>
    protected override void OnNotifyTakeoutTheTrashEnd()
    {
        base.OnNotifyTakeoutTheTrashEnd();

        if(isTakeOutTheDish)
        {
            SetGameState(P008GameState.Start);
            CreateDishByTemplate();
        }

        if(isTakeOutThePan)
        {
            CreatePanByTemplate();
        }
    }

    protected override void OnNotifyEatFoodBegin(bool issucceed, Guest guest)
    {
        base.OnNotifyEatFoodBegin(issucceed, guest);
    }

    /// <summary>
    /// After a guest eats, the round always resets to Start; the dish and pan flags still hold the
    /// values from the last trash drag, so whichever they name is rebuilt.
    /// </summary>
    protected override void OnNotifyEatFoodEnd(bool issucceed, Guest guest)
    {
        base.OnNotifyEatFoodEnd(issucceed, guest);
        SetGameState(P008GameState.Start);

		if(isTakeOutTheDish)
        {
            CreateDishByTemplate();
        }

        if(isTakeOutThePan)
        {
            CreatePanByTemplate();
        }
    }

    /// <summary>
    /// The tutorial follows a fixed chain: chocolate B to the pan here, then mould 01 to the dish,
    /// pan to dish, seasoning 01 to dish and the dish to the guest. Each step is launched from the
    /// callback of the step before it, and this matches the order OnNotifyShowRecipe forces for
    /// newbies.
    /// </summary>
    protected override void OnNotifyGuideStart()
    {
        base.OnNotifyGuideStart();
        this.LaunchGuideMove(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "SmallChocolateB"),
                             new Vector3(0.05f, -0.05f, 0),
                             mPan.gameObject,
                             new Vector3(0.1f, 0, 0),
                             0.6f,
                             false);
    }

    /// <summary>
    /// Random.Range with ints excludes its upper bound, so the colour is 1 or 2, the shape index is
    /// 0 to 5 and the seasoning index is 0 to 3. Shape index i maps to sprite number i+1 and key
    /// "mould00"+(i+1), so index 2 gives "chocolate003_W" and "mould003". During the newbie guide
    /// the order is fixed to "chocolate2", "mould001" and "seasoning_placed_001".
    /// </summary>
    protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
    {
        // Index order matches mould numbers 001 to 006; the _B sprites go with chocolate1 and the
        // _W sprites with chocolate2.
        string[] greyChocolates = new string[] { "chocolate001_B", "chocolate002_B", "chocolate003_B", "chocolate004_B", "chocolate005_B", "chocolate006_B" };
        string[] whiteChocolates = new string[] { "chocolate001_W", "chocolate002_W", "chocolate003_W", "chocolate004_W", "chocolate005_W", "chocolate006_W" };
        string[] seasoning = new string[] 
        { 
            "seasoning_placed_001",
            "seasoning_placed_002",
            "seasoning_placed_003",
            "seasoning_placed_004",
        };

        recipe = new Recipe();
        content = new GameObject();
        UISprite sprite = null;
        int chocolateId = UnityEngine.Random.Range(1, 3);
        if (IsNewbieGuiding())
        {
            chocolateId = 2;
        }
        switch(chocolateId)
        {
            case 1:
                int greyIndex = UnityEngine.Random.Range(0, 6);
                sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P008Atlas, greyChocolates[greyIndex]);
				sprite.MakePixelPerfect();
				sprite.gameObject.transform.localPosition = new Vector3(10, 30, 0);
			   
                int greySeasonIndex = UnityEngine.Random.Range(0, 4);
                sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P008Atlas, seasoning[greySeasonIndex]);
                sprite.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                sprite.MakePixelPerfect();
                // The seasoning sprite is stacked at the same offset as the chocolate, as it
                // appears in the finished dish.
                sprite.gameObject.transform.localPosition = new Vector3(10, 30, 0);
                recipe.Add(seasoning[greySeasonIndex], 1);
               

                recipe.Add("chocolate1", 1);
                recipe.Add("mould00"+(greyIndex + 1).ToString(), 1);
                break;
            case 2:
                int whiteIndex = UnityEngine.Random.Range(0, 6);
                if (IsNewbieGuiding())
                {
                    whiteIndex = 0;
                }
                sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P008Atlas, whiteChocolates[whiteIndex]);
				sprite.MakePixelPerfect();
				sprite.gameObject.transform.localPosition = new Vector3(10, 30, 0);
			   
                int whiteSeasonIndex = UnityEngine.Random.Range(0, 4);
                if (IsNewbieGuiding())
                {
                    whiteSeasonIndex = 0;
                }
                sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P008Atlas, seasoning[whiteSeasonIndex]);

                sprite.MakePixelPerfect();
                sprite.gameObject.transform.localPosition = new Vector3(10, 30, 0);
                recipe.Add(seasoning[whiteSeasonIndex], 1);

                recipe.Add("chocolate2", 1);
                recipe.Add("mould00" + (whiteIndex + 1).ToString(), 1);
                break;
            default:
                break;
        }
        scale = 0.8f;
    }

    /// <summary>
    /// Caches scene objects by name and wires the handlers that stay for the whole page: both small
    /// chocolates go to the pan, the moulds go to the dish, and the bottles reset their depth when
    /// they return.
    /// </summary>
    protected void InitAll()
    {
        mDish = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "dish").GetComponent<DragObject>();

        mSmallChocolateA = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "SmallChocolateA").GetComponent<DragItem>();
        mSmallChocolateB = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "SmallChocolateB").GetComponent<DragItem>();
        mSmallChocolateA.OnMoving += new DragObject.EventMoving(MoveChocolateToPan);
        mSmallChocolateB.OnMoving += new DragObject.EventMoving(MoveChocolateToPan);

        // Only the return handler is added to the bottles here; MoveChocolateToDish adds their
        // move-to-dish handler after the pour.
        for (int i = 1; i <= 4; i++)
        {
            mSeasoning.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("seasoning"), "0" + i).GetComponent<DragItem>());
            mSeasoning[i - 1].OnGoBack += new DragObject.EventGoBack(SeasoningGoBack);
        }
        for (int i = 1; i <= 6; i++)
        {
            mMould.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("mouldmove"), "0" + i).GetComponent<DragItem>());
            mMould[i - 1].OnMoving += new DragObject.EventMoving(OnMouldMoving);

            dishMould.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("chocolate"), "0" + i));
            greyChocolate.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("chocolate"), "0" + i + "_b"));
            whiteChocolate.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("chocolate"), "0" + i + "_w"));
            season.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("seasoning_02"), "0" + i));
        }
        ChocolateIDMap.Add(1, greyChocolate);
        ChocolateIDMap.Add(2, whiteChocolate);
        tmpPan = mPan.gameObject;
    }

    /// <summary>
    /// Runs while the dish is dragged. A completed dish is offered to a guest through EatFood
    /// first. If it is not taken, a dish holding a mould or chocolate, or a completed one, is
    /// passed to TakeoutTheTrash and flagged so that the dish, not the pan, is rebuilt; an empty
    /// dish only moves. The moulds stay disabled for the whole drag, and OnDishGoBack re-enables
    /// them.
    /// </summary>
    protected bool OnDishMoving(DragObject obj,Vector2 delta)
    {
        if (mGameState == P008GameState.Completed)
        {
            if (EatFood(obj,mRecipe))
            {
                return true;
            }
        }
        if(isChocolateReady || isHasMouldInDish || mGameState == P008GameState.Completed)
        {
            isTakeOutTheDish = true;
            isTakeOutThePan = false;
            TakeoutTheTrash(obj);
        }

        foreach (var item in mMould)
        {
            item.enabled = false;
        }

        return false;
    }

    protected bool OnDishGoBack(DragObject obj)
    {
        foreach (var item in mMould)
        {
            item.enabled = true;
        }
        return false;
    }

    /// <summary>
    /// When a mould comes within 100 of the dish before any chocolate is poured, it replaces the
    /// dish's mould. The recipe keeps only "mould00"+MouldID, a non-draggable copy goes into the
    /// dish, and the original returns home. The copy that was in the dish before becomes preMould,
    /// which OnMouldGoBack fades out.
    /// </summary>
    protected bool OnMouldMoving(DragObject obj,Vector2 delta)
    {
        DragItem item = obj as DragItem;
        if (!isChocolateReady && item.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100))
        {
            // Clearing drops only the previous mould key, because chocolate and seasoning keys are
            // added only after isChocolateReady is set, and that flag skips this branch.
            mRecipe.Clear();
            MouldID = int.Parse(item.name);
            if (!mRecipe.Values.ContainsKey("mould00"+ MouldID))
            {
                mRecipe.Add("mould00"+MouldID, 1);
            }

            preMould = currMould;
            GameObject currSprite = CloneAndRestoreDragItem(item);
            PutInDish(currSprite);
            // Removing before adding keeps a single OnMouldGoBack subscription, however often the
            // same mould is placed.
            obj.OnGoBack -= OnMouldGoBack;
            obj.OnGoBack += OnMouldGoBack;
            currMould = currSprite;

            isHasMouldInDish = true;
            this.LaunchGuideMove(mPan.gameObject,
                                 new Vector3(0.1f, -0.1f, 0),
                                 mDish.gameObject,
                                 new Vector3(0.1f, -0.1f, 0),
                                 1.3f,
                                 false);
        }
        return false;
    }

    /// <summary>
    /// Fades the replaced mould copy to alpha 0 over 1 second and destroys it in the tween
    /// callback.
    /// </summary>
    protected bool OnMouldGoBack(DragObject obj)
    {
        if (preMould != null)
        {
            TweenParms param = new TweenParms();
            param.Prop("alpha", 0);
            param.OnComplete(delegate()
            {
                Destroy(preMould);
            });
            HOTween.To(preMould.GetComponent<UISprite>(), 1, param);
        }
        return false;
    }

    /// <summary>
    /// Accepts a small chocolate dropped within 100 of an empty pan. The chocolate and the pan are
    /// locked, and the sprite name picks the colour and animations. AddChocolateToPan plays the
    /// drop and thaw, and its callback hides and returns the chocolate, adds MoveChocolateToDish to
    /// the pan once, and unlocks the pan. Only the white branch advances the tutorial. Returns true
    /// when it took the chocolate.
    /// </summary>
    protected bool MoveChocolateToPan(DragObject obj,Vector2 delta)
    {
        DragItem item = obj as DragItem;
        if (!isHasChocolateInPan&&item.IsTriggerPointsInCircularRegionByScreenCoord(mPan.gameObject, 100))
        {
            preChocolate = currChocolate;
            item.enabled = false;
            item.RemoveEventFocus();
            mPan.enabled = false;
            switch (item.TouchSpriteName)
            {
                case "chocolateA002":
                    ChocolateID = 1;
                    currThawName = "aniThawBlack";
                    currOutName = "aniOutBlack";
                    // Set before the animation starts, so no other chocolate can enter during the
                    // thaw.
                    isHasChocolateInPan = true;
                    AddChocolateToPan(item.gameObject, currThawName, delegate()
                    {
                        item.enabled = true;
                        item.GetComponent<UISprite>().alpha = 0;
                        item.GoBack(true);				
                        if (!isRegMoveChocolateToDish)
                        {
                            // OnPanMoving clears isRegMoveChocolateToDish when a pan is trashed,
                            // so the replacement pan gets this handler after its first chocolate.
                            mPan.OnMoving += new DragObject.EventMoving(MoveChocolateToDish);
                            isRegMoveChocolateToDish = true;
                        }
                        obj.OnGoBack -= new DragObject.EventGoBack(OnChocolateGoBack);
                        obj.OnGoBack += new DragObject.EventGoBack(OnChocolateGoBack);
                        mPan.enabled = true;
                    });

                    break;
                case "chocolateB002":
                    ChocolateID = 2;
                    currThawName = "aniThawWhite";
                    currOutName = "aniOutWhite";
                    LaunchGuideWaiting();
                    isHasChocolateInPan = true;
                    AddChocolateToPan(item.gameObject, currThawName, delegate()
                    {
                        item.enabled = true;
                        item.GetComponent<UISprite>().alpha = 0;
                        item.GoBack(true);				
                        if (!isRegMoveChocolateToDish)
                        {
                            mPan.OnMoving += new DragObject.EventMoving(MoveChocolateToDish);
                            isRegMoveChocolateToDish = true;
                        }
                        obj.OnGoBack -= new DragObject.EventGoBack(OnChocolateGoBack);
                        obj.OnGoBack += new DragObject.EventGoBack(OnChocolateGoBack);

                        this.LaunchGuideMove(mMould[0].gameObject,
                                             new Vector3(0.05f, -0.05f, 0),
                                             mDish.gameObject,
                                             new Vector3(0.03f, -0.05f, 0),
                                             new Vector3(-0.03f, 0, 0),
                                             0.65f,
                                             false);

                        mPan.enabled = true;
                    });
                    break;
                default:
                    break;

            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// While the pan is dragged, its render queue is raised to that of the "nothing" label's draw
    /// call; OnPanGoBack sets it back to 3005. A pan holding chocolate that comes within 120 of the
    /// trash goes to TakeoutTheTrash, flagged for rebuilding. Clearing isRegMoveChocolateToDish
    /// lets the replacement pan receive MoveChocolateToDish again.
    /// </summary>
    protected bool OnPanMoving(DragObject obj,Vector2 delta)
    {
        DragItem item = obj as DragItem; 
        mPan.GetComponent<RenderQueueAdjust>().RenderQueue = GameObject.Find("nothing").GetComponent<UILabel>().drawCall.renderQueue;

        if (isHasChocolateInPan && item.IsTriggerPointsInCircularRegionByScreenCoord(mTrash.gameObject, 120))
        {
            isTakeOutTheDish = false;
            isTakeOutThePan = true;
            TakeoutTheTrash(obj);
            isRegMoveChocolateToDish = false;
            return true;
        }
        return false;
    }

    protected bool  OnPanGoBack(DragObject obj)
    {
        mPan.GetComponent<RenderQueueAdjust>().RenderQueue = 3005;
        return false;
    }

    /// <summary>
    /// Fades preChocolate out over 0.5 seconds and destroys it, whenever it holds an object.
    /// </summary>
    protected bool OnChocolateGoBack(DragObject obj)
    {
        if (preChocolate != null)
        {
            TweenParms param = new TweenParms();
            param.Prop("alpha", 0);
            param.OnComplete(delegate()
            {
                Destroy(preChocolate);
            });
            HOTween.To(preChocolate.GetComponent<UISprite>(), 0.5f, param);
        }
        return false;
    }

    /// <summary>
    /// Pours when the pan, holding melted chocolate, comes within 100 of a dish that has a mould
    /// and no chocolate yet. The dish and moulds are locked during the pour. The callback clears
    /// the pan flag, marks the chocolate ready, adds "chocolate"+ChocolateID, wires the bottles
    /// once, re-enables the moulds and starts WaitForStart.
    /// </summary>
    protected bool MoveChocolateToDish(DragObject obj,Vector2 delta)
    {
        DragItem item = obj as DragItem;	
        if (!isChocolateReady&&isHasMouldInDish && isHasChocolateInPan && item.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100))
        {
            item.enabled = false;
            item.RemoveEventFocus();

            this.LaunchGuideWaiting();
            
            mDish.enabled = false;
            foreach (var drag in this.mMould)
            {
                drag.enabled = false;
            }

            AddChocolateToDish(item.gameObject, currOutName, delegate()
            {
                item.enabled = true;
                item.GoBack(true);

                if (!isRegMoveSeasonToDish)
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        mSeasoning[i - 1].OnMoving += new DragObject.EventMoving(MoveSeasoningToDish);
                    }
                    isRegMoveSeasonToDish = true;
                }

                isHasChocolateInPan = false;
                isChocolateReady = true;				
                if (!mRecipe.Values.ContainsKey("chocolate"+ ChocolateID))
                {
                    mRecipe.Add("chocolate"+ ChocolateID, 1);
                }

                this.LaunchGuideMove(mSeasoning[0].gameObject,
                                     new Vector3(0.1f, -0.1f, 0),
                                     mDish.gameObject,
                                     new Vector3(0.1f, -0.1f, 0),
                                     0.8f,
                                     false);

                StartCoroutine(WaitForStart());

                foreach (var drag in this.mMould)
                {
                    drag.enabled = true;
                }
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// One second after the pour, the mould copy fades over 2 seconds and is then destroyed, and
    /// only then can the dish be dragged again, about 3 seconds after the pour callback.
    /// </summary>
    private IEnumerator WaitForStart()
    {
        yield return new WaitForSeconds(1);
        TweenParms param = new TweenParms();
        param.Prop("alpha", 0);
        param.OnComplete(delegate()
            {
                Destroy(currMould);
                mDish.enabled = true;
            });
        HOTween.To(currMould.GetComponent<UISprite>(), 2, param);
    }
	
    /// <summary>
    /// Returns each bottle to its resting depth by name, 1 for 01 and 02 and 0 for 03 and 04,
    /// undoing the depth 1 that AddSeasoningToDish sets while pouring; any other name keeps its
    /// depth.
    /// </summary>
    protected bool SeasoningGoBack(DragObject obj)
    {
        DragItem item = obj as DragItem; 
        switch(item.transform.name)
        {
            case "01":
                item.GetComponent<UISprite>().depth = 1;
                break;
            case "02":
                item.GetComponent<UISprite>().depth = 1;
                break;
            case "03":
                item.GetComponent<UISprite>().depth = 0;
                break;
            case "04":
                item.GetComponent<UISprite>().depth = 0;
                break;
            default:
                break;
        }
     
        return false;
    }

    /// <summary>
    /// Pours a seasoning when its bottle comes within 100 of a dish that holds poured chocolate and
    /// is not completed, so a dish takes only one seasoning. The dish collider is off during the
    /// pour. The callback sets Completed, adds "seasoning_placed_00"+SeasonID, points the guide at
    /// the ready guest's mouth when a guide exists, and turns the collider back on.
    /// </summary>
    protected bool MoveSeasoningToDish(DragObject obj,Vector2 delta)
    {
        DragItem item = obj as DragItem;	
        if (mGameState != P008GameState.Completed&&isChocolateReady && item.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100))
        {
            item.enabled = false;
            item.RemoveEventFocus();
            String cName = "c2";
            String cName2 = "chocolateB003";
            SeasonID = int.Parse(item.name);
            try
            {
                this.LaunchGuideWaiting();

                mDish.GetComponent<BoxCollider>().enabled = false;
                AddSeasoningToDish(item.gameObject, cName,cName2, item, delegate()
                {
                       item.enabled = true;
                       item.GoBack(true);
                       SetGameState(P008GameState.Completed);
                       if (!mRecipe.Values.ContainsKey("seasoning_placed_00" + SeasonID.ToString()))
                       {
                             mRecipe.Add("seasoning_placed_00" + SeasonID.ToString(), 1);
                       }
                            
                       if (mGuide != null)
                       {
                           this.LaunchGuideMove(mDish.gameObject,
                                                new Vector3(0.05f, -0.05f, 0),
                                                this.QueryReadyGuest().MouthLocation,
                                                new Vector3(0.1f, -0.1f, 0),
                                                0.6f,
                                                false);
                       }

                       mDish.GetComponent<BoxCollider>().enabled = true;
                 });
                return true;
            }
            catch
            {
                // Reached only if starting the pour throws; the expected seasoning key is logged
                // and the method returns false.
                Debug.LogError("seasoning_placed_00" + SeasonID + " is null");
            }
        }
        return false;
    }

    /// <summary>
    /// The chocolate flies 0.6 seconds to 0.4 above the pan's container, with its rotation reset.
    /// It then drops 0.2 over 0.2 seconds while the pan's thaw animation restarts and the sound
    /// plays if it is not already playing. The fade from 1 to 0.01 runs alongside the drop, so
    /// oncompleted fires at 0.1 seconds, halfway through it.
    /// </summary>
    protected void AddChocolateToPan(GameObject chocolate, string animationName, TweenDelegate.TweenCallback oncompleted)
    {
        GameObject container = WJUtils.FindGameObjectByName(mPan.gameObject, "container");
        TweenParms param = new TweenParms();
        param.Prop("position", container.transform.position + new Vector3(0, 0.4f, 0));
        param.Prop("localRotation", new Vector3(0, 0, 0f));
        param.Ease(EaseType.EaseInOutBack);
        param.OnComplete(delegate()
        {
            Sequence mySequence = new Sequence();
            mySequence.Append(HOTween.To(chocolate.transform, 0.2f, new TweenParms().Prop("position", chocolate.transform.position - new Vector3(0, 0.2f, 0))));
            mySequence.loops = 1;
            mySequence.Play();
            if (!Common.IsPlaySoundEffect("P008:002"))
            {
                Common.PlaySoundEffect("P008:002");
            }
			
            mPan.GetComponent<SkeletonAnimation>().Reset();
            mPan.GetComponent<SkeletonAnimation>().AnimationName = animationName;
            mPan.GetComponent<SkeletonAnimation>().timeScale = 1f;
            UISprite chocolateSprite = chocolate.GetComponent<UISprite>();
            chocolateSprite.alpha = 1;
            param = new TweenParms();
            param.Prop("alpha", 0.01f);
            param.OnComplete(oncompleted);
            HOTween.To(chocolateSprite, 0.1f, param);

        });
        HOTween.To(chocolate.transform, 0.6f, param);
    }

    /// <summary>
    /// Moves the pan for 0.6 seconds to (0.165, 0.29) from the dish container. OnStepComplete then
    /// calls WaitForInstantiateDishChocolate, so the piece appears 0.39 seconds later. Next the
    /// pour sound plays and the out animation runs at double speed. The 1.5-second tween to the
    /// position the pan already holds acts as a hold before oncompleted.
    /// </summary>
    public void AddChocolateToDish(GameObject pan, string animationName, TweenDelegate.TweenCallback oncompleted)
    {
       
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
        TweenParms param = new TweenParms();
        param.Prop("position", container.transform.position + new Vector3(0.165f, 0.29f, 0));

        param.Ease(EaseType.EaseInOutBack).OnStepComplete(WaitForInstantiateDishChocolate);

        TweenParms param1 = new TweenParms();
        param1.Prop("position", container.transform.position + new Vector3(0.165f, 0.29f, 0));
        param.OnComplete(delegate()
        {
            Common.PlaySoundEffect("P008:006");
            mPan.GetComponent<SkeletonAnimation>().timeScale = 2f;
            mPan.GetComponent<SkeletonAnimation>().AnimationName = animationName;
			
            param1.OnComplete(oncompleted);
            HOTween.To(pan.transform, 1.5f, param1);
        });
        HOTween.To(pan.transform, 0.6f, param);

    }

    /// <summary>
    /// Picks the piece by colour and shape: ChocolateID 2 with MouldID 3 gives
    /// ChocolateIDMap[2][2], the white piece for mould 03.
    /// </summary>
    private void WaitForInstantiateDishChocolate()
    {
        StartCoroutine(WaitInstantiate(mDish, ChocolateIDMap[ChocolateID][MouldID - 1]));
    }

    private void WaitForInstantiatePanChocolate()
    {
    }

    private void WaitForPlayPanAnimation()
    {
        mPan.GetComponent<SkeletonAnimation>().Reset();
        mPan.GetComponent<SkeletonAnimation>().AnimationName = this.currThawName;
    }

    /// <summary>
    /// After 0.39 seconds, clones the given piece into the container at local (0, 5, 0), where
    /// PutInDish puts the mould, and grows it from scale 0.01 and alpha 0.01 to full over 1.5
    /// seconds. Depth 1 puts it above the mould body at depth 0 and below the front piece at depth
    /// 2.
    /// </summary>
    private IEnumerator WaitInstantiate(DragObject item, GameObject obj)
    {
        GameObject container = WJUtils.FindGameObjectByName(item.gameObject, "container");
        yield return new WaitForSeconds(0.39f);
        GameObject go = Instantiate(obj) as GameObject;
        go.transform.parent = container.transform;

        go.transform.localPosition = new Vector3(0, 5, 0);
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localRotation = Quaternion.identity;
        go.SetActive(true);
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.depth = 1;
            sprite.alpha = 0.01f;
			sprite.transform.localScale = new Vector3 (0.01f,0.01f,0.01f);

			TweenParms param = new TweenParms();
			param.Prop("alpha", 1);
			
			HOTween.To(sprite, 1.5f, param);

			TweenParms param1 = new TweenParms();
			param1.Prop("localScale", new Vector3(1,1,1));
			
			HOTween.To(sprite.transform, 1.5f, param1);
        }
    }

    /// <summary>
    /// Moves the bottle for 0.8 seconds to (-0.1, 0.4) from the dish container while tilting it to
    /// -80 degrees, then starts the particles, the shaking and the seasoning sprite fade together.
    /// </summary>
    protected void AddSeasoningToDish(GameObject bottle, string name,string cName, DragItem item, TweenDelegate.TweenCallback oncompleted)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
        TweenParms param = new TweenParms();
        param.Prop("position", container.transform.position + new Vector3(-0.1f, 0.4f, 0));

        param.Prop("localRotation", new Vector3(0, 0, -80f));
        param.Ease(EaseType.EaseInOutBack);
        param.OnComplete(delegate()
        {
            bottle.GetComponent<UISprite>().depth = 1;

            // The effect is looked up by the seasoning key and spawned at the "Pos" object under
            // "seasoning"; render queue 3010 is set on it and on its direct children only.
            ParticleControl particle = ParticleControl.Generate(WJUtils.FindGameObjectByNameInAllChildren(
                GameObject.Find("seasoning"), "Pos"), Vector3.zero, "seasoning_placed_00" + SeasonID.ToString());
            particle.Emit(0.8f);
            particle.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3010;
            if (particle.gameObject.transform.childCount > 0)
            {
                for (int i = 0; i < particle.gameObject.transform.childCount; i++)
                {
                    particle.gameObject.transform.GetChild(i).gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3010;
                }
            }


			Sequence mySequence = new Sequence();
			mySequence.Append(HOTween.To(bottle.transform, 0.1f, new TweenParms().Prop("position", bottle.transform.position-new Vector3(0,0.1f,0))));
			mySequence.Append(HOTween.To(bottle.transform, 0.15f, new TweenParms().Prop("position",bottle.transform.position)));
			// Each loop moves down 0.1 in 0.1 seconds and back in 0.15 seconds, so five loops take
			// 1.25 seconds, the same length as the sprite fade whose callback ends the pour.
			mySequence.loops = 5;
			
			mySequence.PlayForward();

            // Seasoning 02 takes season[1]; since SeasonID comes from names 01 to 04, only the
            // first four of the six entries are reachable.
            GameObject goseason = Instantiate(season[SeasonID-1]) as GameObject;
            goseason.transform.parent = container.transform;
            goseason.transform.localPosition = new Vector3(0, 5, 0);
            goseason.transform.localScale = new Vector3(1, 1, 1);
            goseason.transform.localRotation = Quaternion.identity;
            goseason.SetActive(true);
            UISprite seasonSprite = goseason.GetComponent<UISprite>();
            // oncompleted is attached only inside this check, so the pour's callback runs only
            // when the copied season object has a UISprite.
            if (seasonSprite != null)
            {
                if (!Common.IsPlaySoundEffect("P008:008"))
                {
                    Common.PlaySoundEffect("P008:008");
                }
               seasonSprite.alpha = 0.8f;
				seasonSprite.depth = 2;
				param = new TweenParms();
				param.Prop("alpha", 1.2f);
			 
				param.OnComplete(oncompleted);
				HOTween.To(seasonSprite, 1.25f, param);
            }
        });
        HOTween.To(bottle.transform, 0.8f, param);
    }

    /// <summary>
    /// Leaves a look-alike of the dragged item in place while the original returns home. The copy
    /// loses its DragObject and Collider, so it cannot be dragged or hit, and starts at alpha 0.1.
    /// The original's sprite tweens are killed and its alpha is reset to GobackSpriteAlpha.
    /// </summary>
    protected GameObject CloneAndRestoreDragItem(DragItem obj)
    {
        GameObject mould = Instantiate(obj.gameObject) as GameObject;
        mould.transform.parent = obj.transform.parent;
        mould.transform.localScale = obj.transform.localScale;
        mould.transform.localRotation = obj.transform.localRotation;
        mould.transform.localPosition = obj.transform.localPosition;
        Destroy(mould.GetComponent<DragObject>());
        Destroy(mould.GetComponent<Collider>());

        obj.GoBack(0, 0, true);

        UISprite clonedSprite = mould.GetComponent<UISprite>();
        if (clonedSprite != null)
        {
            clonedSprite.alpha = 0.1f;
        }

        UISprite sprite = obj.GetComponent<UISprite>();
        if (sprite != null)
        {
            HOTween.Kill(sprite);
            sprite.alpha = obj.GobackSpriteAlpha;
        }

        return mould;
    }

    /// <summary>
    /// Reparents the copy into the dish container and tweens it for 0.2 seconds to local (0, 5, 0)
    /// at unit scale, then plays the put sound and raises its child "01_f" to depth 2. The body is
    /// shown at once at depth 0 and full alpha, so poured chocolate at depth 1 sits between the
    /// body and the front.
    /// </summary>
    protected void PutInDish(GameObject go)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");

        go.transform.parent = container.transform;
        
        TweenParms param = new TweenParms();

        param.Prop("localPosition", new Vector3(0, 5, 0));
        param.Prop("localScale", Vector3.one);
        param.OnComplete(delegate() 
        {
            Common.PlaySoundEffect("general:put");
            go.transform.FindChild("01_f").GetComponent<UISprite>().depth = 2;
        });      
        HOTween.To(go.transform, 0.2f, param);

        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.depth = 0;
            sprite.alpha = 1;
        }
    }

    /// <summary>
    /// Clones the scene's "dish" under the same parent, wires OnDishMoving and OnDishGoBack, and
    /// pops it from 0.1 to the template's scale over 0.3 seconds with EaseOutBack; it stays
    /// disabled until that tween ends. The moulds are re-enabled because a trashed dish may have
    /// left them off.
    /// </summary>
    protected void CreateDishByTemplate()
    {
        GameObject template = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "dish");
        
        mDish = (Instantiate(template) as GameObject).GetComponent<DragObject>();
        mDish.OnMoving += new DragObject.EventMoving(OnDishMoving);
        mDish.OnGoBack += new DragObject.EventGoBack(OnDishGoBack);

        mDish.transform.parent = template.transform.parent;
        mDish.transform.localScale = Vector3.one * 0.1f;
        mDish.transform.localRotation = template.transform.localRotation;
        mDish.transform.localPosition = template.transform.localPosition;
        mDish.gameObject.SetActive(true);
        mDish.enabled = false;
        TweenParms param = new TweenParms();
        param.Prop("localScale", template.transform.localScale);    
        param.OnComplete(delegate()
        {
            mDish.enabled = true;
        });
        param.Ease(EaseType.EaseOutBack);
        HOTween.To(mDish.transform, 0.3f, param);

        foreach (var drag in this.mMould)
        {
            drag.enabled = true;
        }
    }

    /// <summary>
    /// Same pattern for the pan template, with an enlarged 3 by 3 collider. It clears
    /// isHasChocolateInPan so the new pan accepts chocolate; OnPanMoving is what clears
    /// isRegMoveChocolateToDish.
    /// </summary>
    protected void CreatePanByTemplate()
    {
        mPan = (Instantiate(pan)as GameObject).GetComponent<DragItem>();
        mPan.OnMoving += new DragObject.EventMoving(OnPanMoving);
        mPan.OnGoBack += new DragObject.EventGoBack(OnPanGoBack);
        mPan.transform.parent = pan.transform.parent;
        mPan.transform.localScale = Vector3.one * 0.1f;
        mPan.transform.localRotation = pan.transform.localRotation;
        mPan.transform.localPosition = pan.transform.localPosition;
        mPan.gameObject.SetActive(true);
        mPan.GetComponent<BoxCollider>().size = new Vector3(3, 3, 1);
        mPan.enabled = false;
        TweenParms param = new TweenParms();
        param.Prop("localScale",pan.transform.localScale);
        param.OnComplete(delegate()
        {
            mPan.enabled = true;
        });
        param.Ease(EaseType.EaseOutBack);
        HOTween.To(mPan.transform, 0.3f, param);

        isHasChocolateInPan = false;
    }

    /// <summary>
    /// Start clears the recipe and the mould and chocolate flags, and removes MoveSeasoningToDish
    /// from every bottle, resetting its guard so the next pour adds it again. Removing through a
    /// new delegate works because delegates compare equal by target and method. Completed changes
    /// only mGameState.
    /// </summary>
    private void SetGameState(P008GameState state)
    {
        switch (state)
        {
            case P008GameState.Start:
                mRecipe.Clear();
                isHasMouldInDish = false;
                isChocolateReady = false;

                isRegMoveSeasonToDish = false;
                for (int i = 1; i <= 4; i++)
                {
                    this.mSeasoning[i - 1].OnMoving -= new DragObject.EventMoving(MoveSeasoningToDish);
                }
                break;
            case P008GameState.Completed:

                break;
            default:
                break;
        }
        mGameState = state;
    }

}
