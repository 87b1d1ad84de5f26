/*
 * Runs the popcorn-machine stage. The player drops a small, middle or big bucket onto a
 * dynamically spawned drag bucket, scoops one of five corn types into the machine, presses the
 * machine button to pop it, scoops the popped corn into the bucket, and finally drags the bucket
 * to a guest or to the trash. Shared fields carry the round: mGameState decides which drops are
 * accepted, popID (1 to 5) picks the corn type and indexes every per-type list, and isPutBuckt and
 * isPopCorn record whether a bucket and popcorn are in place. mRecipe gathers keys as each step
 * succeeds and is handed to EatFood, while OnNotifyShowRecipe builds the random order those keys
 * correspond to. InitGame must run before any handler fires, and the eat and trash notifications
 * reset the state to Start and spawn a new bucket for the next round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

#region 爆米花机场景

/// <summary>
/// Derives from PBase, which supplies the lifecycle hooks overridden here and the helpers called
/// without qualification, such as EatFood, TakeoutTheTrash, the LaunchGuide methods,
/// IsNewbieGuiding, QueryReadyGuest and mGuide.
/// </summary>
public class P004Scene : PBase
{

    #region 公有成员

    /// <summary>
    /// 爆米花角色头像的图集
    /// </summary>
    public UIAtlas P004UIAtlas;

    #endregion

    #region 保护成员

    /// <summary>
    /// 角色配方
    /// </summary>
    protected Recipe mRecipe;

    /// <summary>
    /// 游戏状态
    /// </summary>
    protected P004GameState mGameState;

    /// <summary>
    /// 拖拽桶物体
    /// </summary>
    DragObject mDragBucket;

    /// <summary>
    /// 桶的组件集
    /// </summary>
    protected List<DragItem> mBuckets;

    /// <summary>
    /// 瓶子勺子的集合
    /// </summary>
    protected List<DragItem> mCornBottlesScoop;

    /// <summary>
    /// 小中大桶的中间变量
    /// </summary>
    GameObject tmpSmallBucket, tmpMiddleBucket, tmpBigBucket;

    /// <summary>
    /// 爆米花中间变量
    /// </summary>
    GameObject tmpCorn;
    /// <summary>
    /// 爆米花机上按钮的拖拽对象
    /// </summary>
    DragObject mMachineButton;

    /// <summary>
    /// button01 is the released machine button and button02 the pressed one. StartMachine swaps to
    /// button02 and CornToPop swaps back when popping ends. The DragObject on button01 is switched
    /// on or off so the button can be used only once corn has been loaded.
    /// </summary>
    [HideInInspector]
    public GameObject Machine, button01, button02; //机器、机器上的按钮01，02对应关的按钮和打开的按钮

    /// <summary>
    /// door01 is active while the snack door is shown closed and door02 while it is shown open. The
    /// machine scoop's touch and drag handlers open it, and ScoopGoBack closes it again.
    /// </summary>
    [HideInInspector]
    public GameObject door01, door02; //放零食口的门01，门02分别对应关闭状态和打开的状态

    /// <summary>
    /// Drop target for the bottle scoops: OnCornBottleScoopMoving loads corn once a scoop's trigger
    /// points come within 100 of this object.
    /// </summary>
    [HideInInspector]
    public GameObject CornInPos; //放零食口

    /// <summary>
    /// 平底锅01，02，分别对应关闭状态和打开的状态
    /// </summary>
    GameObject pan01, pan02;

    /// <summary>
    /// 爆出来的爆米花
    /// </summary>
    List<GameObject> tmpPopCorn = new List<GameObject>();
    /// <summary>
    /// 机器上的爆米花
    /// </summary>
    List<GameObject> machinePopCorn = new List<GameObject>();
    /// <summary>
    /// 放爆米花的勺子
    /// </summary>
    List<GameObject> scoop = new List<GameObject>();
    /// <summary>
    /// 放在桶里的爆米花
    /// </summary>
    List<GameObject> bucktPopCorn = new List<GameObject>();
    /// <summary>
    /// 爆米花散开显示在机器上的
    /// </summary>
    List<GameObject> smallPopCorn = new List<GameObject>();
    /// <summary>
    /// 爆米花类型的瓶子
    /// </summary>
    List<DragItem> mCornBottles = new List<DragItem>();

    /// <summary>
    /// 爆米花ID编号与桶里爆米花对象的对应
    /// </summary>
    Dictionary<int, GameObject> PopCornIDMap = new Dictionary<int, GameObject>();

    /// <summary>
    /// 爆米花的名字
    /// </summary>
    string popCornName;

    /// <summary>
    /// 爆米花ID编号
    /// </summary>
    int popID;

    /// <summary>
    /// 是否放在桶里
    /// </summary>
    bool isPutBuckt;

    /// <summary>
    /// 是否爆出了米花
    /// </summary>
    bool isPopCorn;

    /// <summary>
    /// 爆米花在机器上的高度，不同大小的桶会不同
    /// </summary>
    float popCornDis;

    /// <summary>
    /// 机器里是否已经有爆米花
    /// </summary>
    bool bHaveCornInMachine;

    /// <summary>
    /// 粒子效果的渲染队列
    /// </summary>
    int renderQue;
    #endregion

    public P004Scene()
    {

    }

    #region 游戏流程控制
    #region 初始游戏




    /// <summary>
    /// 加载对象的组件
    /// </summary>
    protected override void SuperAwake()
    {
        base.SuperAwake();
    }


    /// <summary>
    /// 传值和控制对象组件的初始化等
    /// </summary>
    protected override void SuperStart()
    {
        base.SuperStart();
    }


    /// <summary>
    /// 初始化游戏
    /// </summary>
    protected override void InitGame()
    {
        // Base setup runs first. The steps after it look up scene objects by name and attach
        // handlers, and mRecipe must exist before any bucket or scoop handler adds keys to it.
        base.InitGame();
        mRecipe = new Recipe();
        CreateBucketByTemplate();
        InitBuckets();
        InitCornBottle();
        InitCornBottleScoop();
        InitOthers();
        // Render queue given to the corn particle spawned in AddCornToMachine. The trash-end
        // notification raises it to 3002.
        renderQue = 3001;
    }


    /// <summary>
    /// 页面编号
    /// </summary>
    /// <returns></returns>
    protected override PageNumber GetPageNum()
    {
        return PageNumber.P004;
    }

    #endregion

    #region 重载
    /// <summary>
    /// 拿走垃圾通知
    /// </summary>
    protected override void OnNotifyTakeoutTheTrashBegin()
    {
        base.OnNotifyTakeoutTheTrashBegin();
    }


    /// <summary>
    /// 拿走垃圾完成通知
    /// </summary>
    protected override void OnNotifyTakeoutTheTrashEnd()
    {
        // After the trash run the round restarts. Start clears the recipe, the clone list and the
        // flags, and a new drag bucket is spawned because the previous one was passed to
        // TakeoutTheTrash.
        base.OnNotifyTakeoutTheTrashEnd();
        SetGameState(P004GameState.Start);
        CreateBucketByTemplate();
        // Corn particles created after this point use queue 3002 instead of the initial 3001.
        renderQue = 3002;
    }
    /// <summary>
    /// 喂食开始通知
    /// </summary>
    /// <param name="issucceed">是否成功</param>
    /// <param name="guest">游客</param>
    protected override void OnNotifyEatFoodBegin(bool issucceed, Guest guest)
    {
        base.OnNotifyEatFoodBegin(issucceed, guest);
    }

    /// <summary>
    /// 喂食结束通知
    /// </summary>
    /// <param name="issucceed">是否成功</param>
    /// <param name="guest">游客</param>
    protected override void OnNotifyEatFoodEnd(bool issucceed, Guest guest)
    {
        base.OnNotifyEatFoodEnd(issucceed, guest);
        // Same reset as after the trash run, with state Start and a fresh bucket. issucceed is not
        // checked, so the reset happens whether or not feeding succeeded.
        SetGameState(P004GameState.Start);
        CreateBucketByTemplate();
    }

    /// <summary>
    /// 开始新手指引通知
    /// </summary>
    protected override void OnNotifyGuideStart()
    {
        base.OnNotifyGuideStart();

        // Guide animation from the small source bucket toward the table cloth. This matches the
        // fixed newbie order below, which is always the small bucket with corn type 1.
        LaunchGuideMove(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bucket_01"), "01"), new Vector3(0.05f, -0.05f, 0), WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("desk"), "tableCloth"), new Vector3(0.07f, -0.03f, 0), new Vector3(0, 0.05f, 0), 0.8f, false);
    }


    /// <summary>
    /// 显示配方通知
    /// </summary>
    /// <param name="Content">配方要显示的内容</param>
    /// <param name="Scale">显示比例</param>
    /// <param name="recipe">配方名称和配方值</param>
    protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
    {
        // Indices 0 to 2 are the small, middle and big bucket sprites, and 3 to 7 are the five
        // corn types. The same strings serve as recipe keys, so they must equal the keys added by
        // the bucket handlers and by OnPutPopCornToBucket ("popcorn00" + popID).
        string[] str_Recipe = { "bucket001_01", "bucket002_01", "bucket003_01", "popcorn001", "popcorn002", "popcorn003", "popcorn004", "popcorn005", "none" }; //桶和爆米花的菜谱头像
        recipe = new Recipe(); //创建一个配方
        content = new GameObject();//创建要显示的配方内容

        // The int overload of Random.Range excludes the upper bound, so bucketSize is 1 to 3 and
        // popcornKind is 1 to 5.
        int bucketSize = UnityEngine.Random.Range(1, 4);
        int popcornKind = UnityEngine.Random.Range(1, 6);
        if (IsNewbieGuiding())
        {
            bucketSize = 1;
            popcornKind = 1;
        }

        UISprite spt;

        // Every branch adds the bucket key and one corn key, each with count 1, draws the bucket
        // at (0,30), and then draws one, two or three corn icons depending on bucket size.
        // Example: bucketSize 2 and popcornKind 4 give the recipe {bucket002_01: 1, popcorn004: 1}
        // with icons at (15,90) and (-15,90).
        switch (bucketSize)
        {
            case 1:
                recipe.Add(str_Recipe[0], 1);//配方中加入小桶
                {
                    spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[0]);
                    spt.MakePixelPerfect();
                    spt.gameObject.transform.localPosition = new Vector3(0, 30f, 0);
                }
                // Small bucket: a single corn icon centred above it at (0,80).
                switch (popcornKind)
                {
                    case 1:
                        recipe.Add(str_Recipe[3], 1);//配方中加入一颗爆米花
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[3]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 80f, 0);
                        }
                        break;
                    case 2:
                        recipe.Add(str_Recipe[4], 1);//配方中加入一颗爆米花
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[4]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 80f, 0);
                        }
                        break;
                    case 3:
                        recipe.Add(str_Recipe[5], 1);//配方中加入一颗爆米花
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[5]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 80f, 0);
                        }
                        break;
                    case 4:
                        recipe.Add(str_Recipe[6], 1);//配方中加入一颗爆米花
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[6]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 80f, 0);
                        }
                        break;
                    case 5:
                        recipe.Add(str_Recipe[7], 1);//配方中加入一颗爆米花
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[7]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 80f, 0);
                        }
                        break;
                    default:
                        break;
                }
                break;
            case 2:
                recipe.Add(str_Recipe[1], 1);//配方中加入中桶
                {
                    spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[1]);
                    spt.MakePixelPerfect();
                    spt.gameObject.transform.localPosition = new Vector3(0, 30f, 0);
                }
                // Middle bucket: two icons of the same corn side by side at x = ±15, y = 90. The
                // recipe still records that corn only once.
                switch (popcornKind)
                {
                    case 1:
                        recipe.Add(str_Recipe[3], 1);//配方中加入爆米花，显示两颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[3]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(15, 90f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[3]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-15, 90f, 0);
                        }
                        break;
                    case 2:
                        recipe.Add(str_Recipe[4], 1);//配方中加入爆米花，显示两颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[4]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(15, 90f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[4]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-15, 90f, 0);
                        }
                        break;
                    case 3:
                        recipe.Add(str_Recipe[5], 1);//配方中加入爆米花，显示两颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[5]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(15, 90f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[5]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-15, 90f, 0);
                        }
                        break;
                    case 4:
                        recipe.Add(str_Recipe[6], 1);//配方中加入爆米花，显示两颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[6]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(15, 90f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[6]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-15, 90f, 0);
                        }
                        break;
                    case 5:
                        recipe.Add(str_Recipe[7], 1);//配方中加入爆米花，显示两颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[7]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(15, 90f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[7]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-15, 90f, 0);
                        }
                        break;
                    default:
                        break;
                }

                break;
            case 3:
                recipe.Add(str_Recipe[2], 1);//配方中加入大桶
                {
                    spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[2]);
                    spt.MakePixelPerfect();
                    spt.gameObject.transform.localPosition = new Vector3(0, 30f, 0);
                }
                // Big bucket: three icons, two at (±30,100) and one raised between them at
                // (0,110).
                switch (popcornKind)
                {
                    case 1:
                        recipe.Add(str_Recipe[3], 1);//配方中加入爆米花，显示三颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[3]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(30, 100f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[3]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 110f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[3]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-30, 100f, 0);
                        }
                        break;
                    case 2:
                        recipe.Add(str_Recipe[4], 1);//配方中加入爆米花，显示三颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[4]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(30, 100f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[4]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 110f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[4]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-30, 100f, 0);
                        }
                        break;
                    case 3:
                        recipe.Add(str_Recipe[5], 1);//配方中加入爆米花，显示三颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[5]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(30, 100f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[5]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 110f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[5]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-30, 100f, 0);
                        }
                        break;
                    case 4:
                        recipe.Add(str_Recipe[6], 1);//配方中加入爆米花，显示三颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[6]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(30, 100f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[6]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 110f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[6]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-30, 100f, 0);
                        }
                        break;
                    case 5:
                        recipe.Add(str_Recipe[7], 1);//配方中加入爆米花，显示三颗
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[7]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(30, 100f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[7]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(0, 110f, 0);
                        }
                        {
                            spt = NGUITools.AddSprite(NGUITools.AddChild(content), P004UIAtlas, str_Recipe[7]);
                            spt.MakePixelPerfect();
                            spt.gameObject.transform.localPosition = new Vector3(-30, 100f, 0);
                        }
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }

        // The same display scale is reported for every order, whatever the number of icons.
        scale = 0.50f;
    }

    #endregion
    #endregion

    #region 通知事件
    /// <summary>
    /// 拖动做好的桶：完成时喂给游客，否则丢进垃圾桶
    /// </summary>
    /// <param name="obj">拖拽对象</param>
    /// <param name="delta">当前位置与上次位置差值</param>
    /// <returns>true拖拽重新开始，false拖拽暂时结束</returns>
    protected bool OnBucketsMoving(DragObject obj, Vector2 delta)
    {
        // Only a bucket in state Completed is offered to a guest, and EatFood receives the recipe
        // built so far. When the bucket is not eaten, it is sent to the trash only if popcorn has
        // been added. A drag with an empty bucket, or one holding only a bucket clone, just
        // returns false.
        if (P004GameState.Completed == mGameState
            && EatFood(obj, mRecipe))
        {
            return true;
        }
        if (isPopCorn)
        {
            TakeoutTheTrash(obj);
        }
        return false;
    }
    #endregion


    #region 业务逻辑

    #region 初始化操作

    /// <summary>
    /// 初始化桶
    /// </summary>
    protected void InitBuckets()
    {
        // Each of the three source buckets gets its own size handler. All three compare against
        // the same current mDragBucket.
        mBuckets = new List<DragItem>();
        mBuckets.Add(GameObject.Find("bucket_01/01").GetComponent<DragItem>());
        mBuckets[0].OnMoving += OnSmallBucketMoving;

        mBuckets.Add(GameObject.Find("bucket_01/02").GetComponent<DragItem>());
        mBuckets[1].OnMoving += OnMiddleBucketMoving;

        mBuckets.Add(GameObject.Find("bucket_01/03").GetComponent<DragItem>());
        mBuckets[2].OnMoving += OnBigBucketMoving;
    }

    /// <summary>
    /// 初始化爆米花瓶子
    /// </summary>
    protected void InitCornBottle()
    {
        // Bottles are the children named "01" to "05" under CornBottles. Their touch handler only
        // returns false.
        for (int i = 1; i <= 5; ++i)
        {
            mCornBottles.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("CornBottles"), "0" + i.ToString()).GetComponent<DragItem>());
            mCornBottles[i - 1].OnTouchBegin += OnTouchCornBottle;
        }
    }

    /// <summary>
    /// 初始化爆米花瓶子上的勺子
    /// </summary>
    protected void InitCornBottleScoop()
    {
        // Scoops are named "001" to "005". OnCornBottleScoopMoving and OnScoopGoBack depend on
        // these exact names to derive popID.
        mCornBottlesScoop = new List<DragItem>();

        for (int i = 1; i <= 5; ++i)
        {
            mCornBottlesScoop.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("BottleScoop"),
                "00" + i.ToString()).GetComponent<DragItem>());
            // Dragging a scoop drives the load-into-machine step. Sending it home restores the
            // corn dots that ShowCorn faded out.
            mCornBottlesScoop[i - 1].OnMoving += OnCornBottleScoopMoving;
            mCornBottlesScoop[i - 1].OnGoBack += OnScoopGoBack;
        }
    }


    /// <summary>
    /// 初始化机器上的爆米花、勺子、桶里的爆米花、按钮和锅
    /// </summary>
    protected void InitOthers()
    {
        // For each corn type i from 1 to 5, this fills the per-type lists at index i - 1, which is
        // why later code indexes them with popID - 1.
        for (int i = 1; i <= 5; ++i)
        {
            machinePopCorn.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("machine"),
                "popcorn0" + i.ToString()));

            scoop.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("MachineScoop"),
                "0" + i.ToString()));

            bucktPopCorn.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("popcorn"),
                "0" + i.ToString()));

            // Template used by ClonePopCorn. The keys 1 to 5 are the same values popID takes.
            PopCornIDMap.Add(i, bucktPopCorn[i - 1]);

            // Six scattered pieces per type are appended in order, so type i occupies indices
            // (i-1)*6 to i*6-1. For i = 2 that is 6 to 11.
            for (int j = 1; j <= 6; ++j)
            {
                smallPopCorn.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("popcorn0" + i.ToString()), "0" + j.ToString()));
            }

        }

        // Clicking the machine button's DragObject starts popping through StartMachine.
        this.mMachineButton = GameObject.Find("Button/button01").GetComponent<DragObject>();

        this.pan01 = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("machine"), "pan01");
        this.pan02 = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("machine"), "pan02");

        this.mMachineButton.OnClick += StartMachine;
    }
    #endregion

    #region 业务实现

    #region 玩家游戏操作

    /// <summary>
    /// 小桶移动事件
    /// </summary>
    /// <param name="obj">拖拽对象</param>
    /// <param name="delta">当前位置与上次位置差值</param>
    /// <returns>是否继续拖拽</returns>
    protected bool OnSmallBucketMoving(DragObject obj, Vector2 delta)
    {
        // State gate: the small bucket may be placed first or may replace the middle or big one.
        // It is refused once popcorn is in (Completed) or while it is already the current bucket.
        DragItem item = obj as DragItem;

        if (P004GameState.Start == mGameState || mGameState == P004GameState.PutMiddleBucket || mGameState == P004GameState.PutBigBucket || mGameState == P004GameState.PutPopCorn)
        {
            // The drop counts only when the item's trigger points are within 100 of the drag
            // bucket.
            if (item.IsTriggerPointsInCircularRegionByScreenCoord(mDragBucket.gameObject, 100f))
            {
                // A non-draggable copy goes into the bucket while the source item snaps home, so
                // the same source can be used again in the next round.
                tmpSmallBucket = CloneAndRestoreDragItem(item);
                PutInCenter(tmpSmallBucket, 0f, 10f);

                // SetGameState clears mRecipe and fades out any other-size clone. The bucket key
                // therefore has to be added after this call, or it would be wiped.
                SetGameState(P004GameState.PutSmallBucket);
                isPutBuckt = true;
                isPopCorn = false;
                // Per-size value: 45 for small, 50 for middle and 60 for big.
                popCornDis = 45f;

                // Only the small bucket advances the guide, pointing it from the first bottle
                // scoop to the machine container.
                LaunchGuideMove(mCornBottlesScoop[0].gameObject, new Vector3(0.06f, -0.08f, 0),
                    WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("machine"), "container"),
                    new Vector3(0.1f, -0.2f, 0), new Vector3(-0.05f, -0.05f, 0), 0.8f, false);

                // The key is added only when absent, so it goes in at most once between clears.
                if (!mRecipe.Values.ContainsKey("bucket001_01"))
                {
                    mRecipe.Add("bucket001_01", 1);
                }
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 中桶移动事件
    /// </summary>
    /// <param name="obj">拖拽对象</param>
    /// <param name="delta">当前位置与上次位置差值</param>
    /// <returns>是否继续拖拽</returns>
    protected bool OnMiddleBucketMoving(DragObject obj, Vector2 delta)
    {
        // Same flow as the small bucket, with its own accepted states and the key bucket002_01. No
        // guide step is launched here.
        DragItem item = obj as DragItem;

        if (P004GameState.Start == mGameState || mGameState == P004GameState.PutSmallBucket || mGameState == P004GameState.PutBigBucket || mGameState == P004GameState.PutPopCorn)
        {
            if (item.IsTriggerPointsInCircularRegionByScreenCoord(mDragBucket.gameObject, 100f))
            {
                tmpMiddleBucket = CloneAndRestoreDragItem(item);
                PutInCenter(tmpMiddleBucket, 0f, 10f);

                SetGameState(P004GameState.PutMiddleBucket);
                isPutBuckt = true;
                isPopCorn = false;
                popCornDis = 50f;

                if (!mRecipe.Values.ContainsKey("bucket002_01"))
                {
                    mRecipe.Add("bucket002_01", 1);
                }
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 大桶移动事件
    /// </summary>
    /// <param name="obj">拖拽对象</param>
    /// <param name="delta">当前位置与上次位置差值</param>
    /// <returns>是否继续拖拽</returns>
    protected bool OnBigBucketMoving(DragObject obj, Vector2 delta)
    {
        // Same flow again for the big bucket, using the key bucket003_01.
        DragItem item = obj as DragItem;

        if (P004GameState.Start == mGameState || mGameState == P004GameState.PutMiddleBucket || mGameState == P004GameState.PutSmallBucket || mGameState == P004GameState.PutPopCorn)
        {
            if (item.IsTriggerPointsInCircularRegionByScreenCoord(mDragBucket.gameObject, 100f))
            {
                tmpBigBucket = CloneAndRestoreDragItem(item);
                PutInCenter(tmpBigBucket, 0f, 10f);

                SetGameState(P004GameState.PutBigBucket);
                isPutBuckt = true;
                isPopCorn = false;
                popCornDis = 60f;


                if (!mRecipe.Values.ContainsKey("bucket003_01"))
                {
                    mRecipe.Add("bucket003_01", 1);
                }
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 触碰到爆米花类型的瓶子
    /// </summary>
    /// <param name="obj">拖拽对象</param>
    /// <returns>是否继续拖拽</returns>
    protected bool OnTouchCornBottle(DragObject obj)
    {
        // Consumes the bottle touch without any other action.
        return false;
    }

    /// <summary>
    /// 勺子回原位，恢复勺子上爆米花的显示
    /// </summary>
    /// <param name="obj">拖拽对象</param>
    /// <returns>是否继续拖拽</returns>
    protected bool OnScoopGoBack(DragObject obj)
    {
        // The scoop's name is parsed as its number, so "003" gives id 3 and list index 2.
        DragItem scoop = obj as DragItem;

        int id = Int32.Parse(scoop.gameObject.name);

        // TriggerPoints 2 to 7 are the six corn dots that ShowCorn fades, and they return to full
        // alpha here. The scoop sprite depth is reset to 1 on each pass.
        for (int i = 2; i <= 7; ++i)
        {
            mCornBottlesScoop[id - 1].TriggerPoints[i].GetComponent<UISprite>().alpha = 1f;
            mCornBottlesScoop[id - 1].GetComponent<UISprite>().depth = 1;
        }

        return false;
    }

    /// <summary>
    /// 选取爆米花瓶子中的勺子事件
    /// </summary>
    /// <param name="obj">拖拽对象</param>
    /// <param name="delta">当前位置与上次位置差值</param>
    /// <returns>是否继续拖拽</returns>
    protected bool OnCornBottleScoopMoving(DragObject obj, Vector2 delta)
    {
        DragItem item = obj as DragItem;
        // Corn is loaded only when the scoop's trigger points reach within 100 of CornInPos.
        if (item.IsTriggerPointsInCircularRegionByScreenCoord(this.CornInPos, 100f))
        {
            // Disabling the item and dropping its event focus stops further drag events while the
            // scoop animates into the machine.
            item.enabled = false;
            item.RemoveEventFocus();

            // The scoop name decides the corn type. A name outside "001" to "005" leaves
            // popCornName and popID as they were after the previous load.
            switch (item.transform.name)
            {
                case "001":
                    this.popCornName = "picture001";
                    this.popID = 1;
                    break;
                case "002":
                    this.popCornName = "picture002";
                    this.popID = 2;
                    break;
                case "003":
                    this.popCornName = "picture003";
                    this.popID = 3;
                    break;
                case "004":
                    this.popCornName = "picture004";
                    this.popID = 4;
                    break;
                case "005":
                    this.popCornName = "picture005";
                    this.popID = 5;
                    break;
            }

            // While loading, the machine button and every bottle scoop are locked. The completion
            // callback unlocks them.
            mMachineButton.GetComponent<BoxCollider>().enabled = false;
            button01.GetComponent<DragObject>().enabled = false;

            LaunchGuideWaiting();

            for (int i = 1; i <= 5; ++i)
            {
                mCornBottlesScoop[i - 1].GetComponent<BoxCollider>().enabled = false;
            }

            machinePopCorn[popID - 1].SetActive(false);

            // Any corn pile left in the machine from an earlier load is hidden, and so are all the
            // machine scoops.
            foreach (GameObject go in machinePopCorn)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in scoop)
            {
                go.SetActive(false);
            }

            // When the machine picture finishes fading in, the callback sends the scoop home,
            // unlocks the controls, points the guide at the button, and sets bHaveCornInMachine.
            // SetGameState(Start) reads that flag to keep button01 usable.
            this.AddCornToMachine(item.gameObject, this.popCornName, this.popID
                , delegate
                {
                    item.enabled = true;
                    item.GoBack(true);
                    mMachineButton.GetComponent<BoxCollider>().enabled = true;
                    button01.GetComponent<DragObject>().enabled = true;

                    for (int i = 1; i <= 5; ++i)
                    {
                        mCornBottlesScoop[i - 1].GetComponent<BoxCollider>().enabled = true;
                    }

                    LaunchGuideClick(GameObject.Find("Button"),new Vector3(0.03f, -0.02f, 0.0f), new Vector3(0, 0, 0), 0.4f);
                    // The scoop at its home position is left almost invisible.
                    item.GetComponent<UISprite>().alpha = 0.01f;

                    bHaveCornInMachine = true;
                });
            return true;
        }
        return false;
    }

    /// <summary>
    /// 把爆出的爆米花放到桶里
    /// </summary>
    /// <param name="obj">拖拽对象</param>
    /// <param name="delta">当前位置与上次位置差值</param>
    /// <returns>是否继续拖拽</returns>
    protected bool OnPutPopCornToBucket(DragObject obj, Vector2 delta)
    {
        DragItem item = obj as DragItem;

        // isPutBuckt is true only between a bucket drop and the popcorn drop, so popcorn can be
        // added once per bucket.
        if (this.isPutBuckt)
        {
            if (item.IsTriggerPointsInCircularRegionByScreenCoord(mDragBucket.gameObject, 100f))
            {
                for (int i = 1; i <= 6; i++)
                {
                    // Hides this type's six scattered pieces. For popID 2 the loop touches indices
                    // 11 down to 6.
                    this.smallPopCorn[popID * 6 - i].GetComponent<UISprite>().alpha = 0.01f;
                    this.smallPopCorn[popID * 6 - i].SetActive(false);
                }
                this.scoop[this.popID - 1].SetActive(false);

                // The key is "popcorn00" + popID, for example popcorn003, which matches the
                // strings used in the recipe.
                if (!mRecipe.Values.ContainsKey("popcorn00" + popID.ToString()))
                {
                    mRecipe.Add("popcorn00" + popID.ToString(), 1);
                }
                
                // This is set before PutInCenter runs, so PutInCenter's completion callback hides
                // the machine's corn pile.
                this.isPopCorn = true;

                // The number of clones follows the bucket size: 1 for small, 3 for middle and 4
                // for big. Indexing tmpPopCorn from 0 works because SetGameState(Start) clears the
                // list every round.
                switch (mGameState)
                {
                    case P004GameState.PutSmallBucket:

                        tmpPopCorn.Add(ClonePopCorn(popID, item));

                        PutInCenter(tmpPopCorn[0], -1.5f, 63f);
                        break;
                    case P004GameState.PutMiddleBucket:

                        tmpPopCorn.Add(ClonePopCorn(popID, item));
                        PutInCenter(tmpPopCorn[0], 0f, 75f);
                        tmpPopCorn.Add(ClonePopCorn(popID, item));
                        PutInCenter(tmpPopCorn[1], 15f, 70f);
                        tmpPopCorn.Add(ClonePopCorn(popID, item));
                        PutInCenter(tmpPopCorn[2], -18f, 70f);
                        break;
                    case P004GameState.PutBigBucket:

                        tmpPopCorn.Add(ClonePopCorn(popID, item));
                        PutInCenter(tmpPopCorn[0], 0f, 100f);
                        tmpPopCorn.Add(ClonePopCorn(popID, item));
                        PutInCenter(tmpPopCorn[1], 35f, 75f);
                        tmpPopCorn.Add(ClonePopCorn(popID, item));
                        PutInCenter(tmpPopCorn[2], -33f, 73f);
                        tmpPopCorn.Add(ClonePopCorn(popID, item));
                        PutInCenter(tmpPopCorn[3], 0f, 68f);
                        break;
                    default:
                        break;
                }
                bucktPopCorn[popID - 1].SetActive(false);

                // Completed lets OnBucketsMoving offer the bucket to a guest, and it blocks any
                // further bucket swaps.
                SetGameState(P004GameState.Completed);
                isPutBuckt = false;
                // When a guide exists, it moves from the bucket position to the mouth of the guest
                // returned by QueryReadyGuest.
                if (mGuide != null)
                {
                    LaunchGuideMove(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"),
                        "guiderBucketPos"), new Vector3(0.1f, -0.1f, 0), 
                        QueryReadyGuest().MouthLocation, new Vector3(0.1f,-0.05f,0), new Vector3(0, 0.05f, 0), 1f, false);
                }


                return true;
            }
        }
        return false;
    }

    
    /// <summary>
    /// 把勺子移到爆米花机上倒入玉米，并在机器上显示对应类型的图片
    /// </summary>
    /// <param name="bottleScoop">所要放到爆米花机上的勺子</param>
    /// <param name="name">爆米花类型的图显示图片类型</param>
    /// <param name="popid">爆米花类型和ID的对应</param>
    /// <param name="oncompleted">动画的回调函数</param>
    protected void AddCornToMachine(GameObject bottleScoop, string name, int popid, TweenDelegate.TweenCallback oncompleted)
    {
        // The target is the container child of the Machine object.
        GameObject machineParent = WJUtils.FindGameObjectByName(Machine, "container");//取得该爆米花机的父物体
        //先放到容器中心
        TweenParms parms = new TweenParms();
        // The scoop moves over 0.6 s, with an overshooting ease, to a point just above and to the
        // right of the container.
        parms.Prop("position", machineParent.transform.position + new Vector3(0.1f, 0.16f, 0));
        parms.Prop("localRotation", new Vector3(0, 0, 0));
        parms.Prop("localRotation", new Vector3(0, 0, 10));
        parms.Ease(EaseType.EaseInOutBack);
        // ShowCorn runs alongside the move. Its first 0.6 s wait equals the tween duration, so the
        // dots only start fading after the scoop arrives.
        StartCoroutine(ShowCorn());

        // After arrival a sound plays and the scoop tilts 20 degrees over 1.2 s. A particle named
        // from the popID field then bursts at the container for 1.5 s on queue renderQue, and the
        // machine's Picture sprite switches to this type's picture.
        parms.OnComplete(delegate
        {   
            Common.PlaySoundEffect("P004:002");
            mCornBottlesScoop[popid - 1].GetComponent<UISprite>().depth = 1;
            iTween.RotateTo(bottleScoop, new Vector3(0, 0, 20f), 1.2f);
            ParticleControl pc = ParticleControl.Generate(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("machine"), "container"), new Vector3(0,0,0), "popcorn00" + this.popID);
            pc.EmitTime = 1.5f;
            pc.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = this.renderQue;

            tmpCorn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("machine"), "Picture");
            UISprite spt = tmpCorn.GetComponent<UISprite>();
            if (null != spt)
            {
                spt.spriteName = name;
                // Picture starts almost invisible and fades up over 1.6 s. oncompleted is attached
                // only to this fade, so it never runs if Picture has no UISprite.
                spt.alpha = 0.01f;
                parms = new TweenParms();
                parms.Prop("alpha", 1.5f);
                parms.OnComplete(oncompleted);
                HOTween.To(spt, 1.6f, parms);
            }
        });

        // Starts the move. parms still holds the movement settings at this point, because the
        // reassignment inside the callback happens only later, on completion.
        HOTween.To(bottleScoop.transform, 0.6f, parms);
    }

    /// <summary>
    /// 勺子上的爆米花逐个淡出
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowCorn()
    {
        // The whole fade takes 0.6 s plus six 0.3 s steps, which is 2.4 s. popID is read on every
        // step, so it must stay the same for the whole run.
        yield return new WaitForSeconds(0.6f);
        for (int i = 2; i <= 7; ++i)
        {
            yield return new WaitForSeconds(0.3f);
            this.mCornBottlesScoop[popID - 1].TriggerPoints[i].GetComponent<UISprite>().alpha = 0.01f;
        }
    }

    /// <summary>
    /// 显示爆米花机上的爆炸效果，然后打开盖子
    /// </summary>
    /// <param name="popid">爆米花类型和ID的对应</param>
    /// <returns>协程迭代器</returns>
    protected IEnumerator CornToPop(int popid)
    {
        // Reads the popID field throughout, not the popid argument. StartMachine passes the
        // field's current value. Locked controls and the idle machine are restored in stages as
        // the coroutine proceeds.
        LaunchGuideWaiting();
        foreach (GameObject go in this.machinePopCorn)
        {
            go.SetActive(false);
        }

        // Pop burst at the machine's Pos child, offset (0,52,-20), using the effect "popcorn00" +
        // popID + "_01" for 1.35 s on queue 3000.
        ParticleControl pc = ParticleControl.Generate(WJUtils.FindGameObjectByNameInAllChildren(
            GameObject.Find("machine"), "Pos"), new Vector3(0, 52, -20), "popcorn00" + popID + "_01");
        pc.EmitTime = 1.35f;
        pc.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3000;

        machinePopCorn[popID - 1].SetActive(true);

        LaunchGuideWaiting();

        // The bottle scoops stay locked until the bucket-corn fade at the end completes.
        for (int i = 1; i <= 5; ++i)
        {
            mCornBottlesScoop[i - 1].GetComponent<BoxCollider>().enabled = false;
        }

        // Activates this type's six pieces at near-zero alpha. The next loop fades them in one
        // every 0.25 s, each over 1 s.
        for (int i = 1; i <= 6;++i )
        {
            smallPopCorn[popID * 6 -i].SetActive(true);
            smallPopCorn[popID * 6 -i].GetComponent<UISprite>().alpha = 0.01f;
        }

        for (int i = 1; i <= 6; ++i)
        {
            yield return new WaitForSeconds(0.25f);

            TweenParms parms = new TweenParms();
            parms.Prop("alpha", 1);
            HOTween.To(smallPopCorn[popID * 6 - i].GetComponent<UISprite>(), 1, parms);
        }

        LaunchGuideMove(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("machine"), "guiderPos"), new Vector3(0.1f, -0.1f, 0), WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("desk"), "tableCloth"), new Vector3(0.1f, -0.1f, 0), 1.3f, false);

        // After a 0.5 s pause the machine goes back to idle, with the button released and pan01
        // shown instead of pan02.
        yield return new WaitForSeconds(0.5f);
        this.button01.SetActive(true);
        button02.SetActive(false);
        pan01.SetActive(true);
        pan02.SetActive(false);

        scoop[popID - 1].SetActive(true);
        scoop[popID - 1].GetComponent<DragItem>().enabled = true;
        // Each handler is removed before it is added, so repeated rounds with the same type never
        // attach it twice. Removing a handler that is not attached has no effect.
        scoop[popID - 1].GetComponent<DragObject>().OnMoving -= OnPutPopCornToBucket;
        scoop[popID - 1].GetComponent<DragObject>().OnMoving -= StartTouchScoop;
        scoop[popID - 1].GetComponent<DragObject>().OnGoBack -= ScoopGoBack;
        scoop[popID - 1].GetComponent<DragObject>().OnTouchBegin -= StartClickScoop;
        scoop[popID - 1].GetComponent<DragObject>().OnMoving += OnPutPopCornToBucket;
        scoop[popID - 1].GetComponent<DragObject>().OnMoving += StartTouchScoop;

        scoop[popID - 1].GetComponent<DragObject>().OnGoBack += ScoopGoBack;
        scoop[popID - 1].GetComponent<DragObject>().OnTouchBegin += StartClickScoop;

        // The machine scoop appears nearly transparent until it is touched.
        scoop[popID - 1].GetComponent<UISprite>().alpha = 0.01f;

        // The bucket-corn template for this type fades out over 1 s. Only then is it deactivated,
        // the machine picture faded, and the bottle scoops unlocked.
        TweenParms parms1 = new TweenParms();
        parms1.Prop("alpha", 0.01f);
        parms1.OnComplete(delegate
        {

            bucktPopCorn[popID - 1].SetActive(false);

            TweenParms p = new TweenParms();
            p.Prop("alpha", 0.01f);
            HOTween.To(tmpCorn.GetComponent<UISprite>(), 1, p);


            for (int i = 1; i <= 5; ++i)
            {
                mCornBottlesScoop[i - 1].GetComponent<BoxCollider>().enabled = true;
            }
        });

        HOTween.To(bucktPopCorn[popID - 1].GetComponent<UISprite>(), 1, parms1);
        // Stops the machine sound that StartMachine started.
        Common.StopSoundEffect("P004:003");
    }


    /// <summary>
    /// 启动机器
    /// </summary>
    /// <param name="obj">拖拽类</param>
    /// <returns>是否继续</returns>
    public bool StartMachine(DragObject obj)
    {
        // The button's collider is switched off and the pressed look shown, and pan02 replaces
        // pan01 while popping runs.
        button01.GetComponent<BoxCollider>().enabled = false;
        button01.SetActive(false);
        button02.SetActive(true);
        pan01.SetActive(false);
        pan02.SetActive(true);

        // The sound is started only if it is not already playing, so it is never layered.
        if (!Common.IsPlaySoundEffect("P004:003"))
        {
            Common.PlaySoundEffect("P004:003");
        }
        UpDownPan();

        // popID must already have been set by loading a scoop, because the coroutine and its
        // particle names read it.
        StartCoroutine(CornToPop(this.popID));

        return true;
    }

    /// <summary>
    /// 盖子开合的实现
    /// </summary>
    private void UpDownPan()
    {
        // This first tween targets pan02's current position, so it moves nothing. Its completion,
        // after 0.1 s, is what starts the bobbing sequence.
        TweenParms parms = new TweenParms();
        parms.Prop("position", pan02.transform.position);
        parms.Ease(EaseType.EaseInOutBack);
        parms.OnComplete(delegate
        {
            // Each loop lifts pan02 by 0.05 and brings it back in two 0.1 s steps, so 15 loops
            // take 3 s. Both target positions are taken when the sequence is built.
            Sequence seq = new Sequence();
            seq.Append(HOTween.To(pan02.transform, 0.1f, new TweenParms().Prop("position", pan02.transform.position + new Vector3(0, 0.05f, 0))));
            seq.Append(HOTween.To(pan02.transform, 0.1f, new TweenParms().Prop("position", pan02.transform.position)));
            seq.loops = 15;
            seq.PlayForward();

            // Every machine scoop is hidden and disabled during popping. CornToPop re-enables only
            // the one for the current type.
            foreach (GameObject go in scoop)
            {
                go.SetActive(false);
                go.GetComponent<DragItem>().enabled = false;
            }
        });
        HOTween.To(pan02.transform, 0.1f, parms);
    }

    /// <summary>
    /// 打开盖子
    /// </summary>
    /// <param name="sender">拖拽对象</param>
    /// <param name="delta">拖拽差值</param>
    /// <returns>是否继续拖拽</returns>
    public bool StartTouchScoop(DragObject sender, Vector2 delta)
    {
        // Picking up the machine scoop hides the corn pile and shows the open door. It returns
        // false.
        machinePopCorn[popID - 1].SetActive(false);
        this.door01.SetActive(false);
        this.door02.SetActive(true);
        return false;
    }


    /// <summary>
    /// 打开盖子
    /// </summary>
    /// <param name="sender">拖拽对象</param>
    /// <returns>是否继续拖拽</returns>
    public bool StartClickScoop(DragObject sender)
    {
        // Same effect as StartTouchScoop, triggered by a touch instead of a drag.
        machinePopCorn[popID - 1].SetActive(false);
        this.door01.SetActive(false);
        this.door02.SetActive(true);
        return false;
    }

    /// <summary>
    /// 铲子回原始位置
    /// </summary>
    /// <param name="sender">拖拽对象</param>
    /// <returns>是否继续拖拽</returns>
    public bool ScoopGoBack(DragObject sender)
    {
        // Restores the corn pile and the closed door, and puts the scoop sprite below its children
        // "01" to "03".
        machinePopCorn[popID - 1].SetActive(true);
        scoop[popID - 1].GetComponent<UISprite>().depth = 0;

        for (int i = 1; i <= 3; i++)
        {
            scoop[popID - 1].transform.FindChild("0" + i).GetComponent<UISprite>().depth = 1;
        }

        this.door01.SetActive(true);
        this.door02.SetActive(false);
        return false;
    }

    #endregion

    #region 一些公共方法

    /// <summary>
    /// 克隆和还原可拖拽对象，克隆后脱离动态生成的公共Container，拖拽对象回复原始形态
    /// </summary>
    /// <param name="obj">可拖拽的对象</param>
    /// <returns>克隆生成的对象</returns>
    protected GameObject CloneAndRestoreDragItem(DragItem obj)
    {
        // The clone takes the item's parent and local transform, so it appears exactly where the
        // dragged item was.
        GameObject go = GameObject.Instantiate(obj.gameObject) as GameObject;
        //指定Transform属性
        go.transform.parent = obj.transform.parent;
        go.transform.localScale = obj.transform.localScale;
        go.transform.localRotation = obj.transform.localRotation;
        go.transform.localPosition = obj.transform.localPosition;

        //不能拖拽
        GameObject.Destroy(go.GetComponent<DragObject>());
        // Removing DragObject and the collider leaves the clone inert. Unity applies Destroy at
        // the end of the frame.
        GameObject.Destroy(go.GetComponent<Collider>());

        // The original snaps home at once so it can be dragged again.
        obj.GoBack(0f, 0f, true);

        UISprite spt = go.GetComponent<UISprite>();
        if (null != spt)
        {
            // The clone keeps the touched alpha. The original's running tweens are killed before
            // it gets its at-rest alpha, so a late tween cannot overwrite that value.
            spt.alpha = obj.TouchSpriteAlpha;
        }

        spt = obj.GetComponent<UISprite>();
        if (null != spt)
        {
            HOTween.Kill(spt);
            spt.alpha = obj.GobackSpriteAlpha;
        }
        return go;
    }

    /// <summary>
    /// 按爆米花类型克隆桶里的爆米花，并还原拖拽对象
    /// </summary>
    /// <param name="popid">爆米花的类型和ID的一一对应</param>
    /// <param name="obj">可拖拽的对象</param>
    /// <returns>克隆生成的对象</returns>
    protected GameObject ClonePopCorn(int popid, DragItem obj)
    {
        // Copies the bucket-corn template for popid. An id outside 1 to 5 throws, because the
        // dictionary only holds those keys. The template may be inactive, so the copy is activated
        // explicitly.
        GameObject go = GameObject.Instantiate(PopCornIDMap[popid]) as GameObject;
        go.SetActive(true);
        //指定Transform属性
        go.transform.parent = obj.transform.parent;
        go.transform.localScale = obj.transform.localScale;
        go.transform.localRotation = obj.transform.localRotation;
        go.transform.localPosition = obj.transform.localPosition;

        //不能拖拽
        GameObject.Destroy(go.GetComponent<DragObject>());
        GameObject.Destroy(go.GetComponent<Collider>());

        // As in CloneAndRestoreDragItem, the dragged scoop returns home instantly and only the
        // copy stays in the bucket.
        obj.GoBack(0f, 0f, true);

        UISprite spt = go.GetComponent<UISprite>();
        if (null != spt)
        {
            spt.alpha = obj.TouchSpriteAlpha;
        }

        spt = obj.GetComponent<UISprite>();
        if (null != spt)
        {
            HOTween.Kill(spt);
            spt.alpha = obj.GobackSpriteAlpha;
        }
        return go;
    }

    /// <summary>
    /// 把对象放到桶的容器中指定的位置
    /// </summary>
    /// <param name="go">被添加对象</param>
    /// <param name="xdis">偏移量</param>
    /// <param name="ydis">偏移量</param>
    protected void PutInCenter(GameObject go, float xdis, float ydis)
    {
        // The container is looked up on the current mDragBucket, so clones always land in
        // whichever bucket is live now.
        GameObject container = WJUtils.FindGameObjectByName(mDragBucket.gameObject, "container");
        // Setting the parent this way keeps the world position, so the tween slides the object
        // from where it was dropped to (xdis, ydis) in container space, at unit scale and zero
        // rotation, over 0.1 s.
        go.transform.parent = container.transform;
        //先放到容器中心
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", new Vector3(xdis, ydis, 0));
        parms.Prop("localScale", Vector3.one);
        parms.Prop("localRotation", new Vector3(0, 0, 0));
        parms.OnComplete(delegate
        {
            // On arrival the drag bucket's sprite is turned on. If popcorn has just been added,
            // the machine's pile for popID is hidden.
            mDragBucket.GetComponent<UISprite>().enabled = true;       //显示透明的桶
            if (isPopCorn)
            {
                machinePopCorn[popID - 1].SetActive(false);
            }
            Common.PlaySoundEffect("general:put");
        });

        HOTween.To(go.transform, 0.1f, parms);

        UISprite sprite = go.GetComponent<UISprite>();
        if (null != sprite)
        {
            // Depth 1 matches the bucket.
            sprite.depth = 1;//设置与桶的深度相同
        }
    }

    #endregion

    #endregion

    #endregion

    #region 状态管理

    /// <summary>
    /// 游戏流程状态图示
    /// </summary>
    public enum P004GameState
    {
        /// <summary>
        /// Values are ordered by play step. Start resets a round, and Completed marks a bucket that
        /// is ready to serve.
        /// </summary>
        Start = 0,
        PutSmallBucket = 1,
        PutMiddleBucket = 2,
        PutBigBucket = 3,
        PutPopCorn = 4,
        Completed = 5,
    }


    /// <summary>
    /// 改变游戏状态
    /// </summary>
    /// <param name="state">变换的游戏状态</param>
    private void SetGameState(P004GameState state)
    {
        switch (state)
        {
            // Start resets the round: it clears the recipe and the popcorn clone list, hides the
            // bucket-corn template for the last popID, and allows button01 to be used only if corn
            // has been loaded.
            case P004GameState.Start: //初始化状态
                mRecipe.Clear();
                tmpPopCorn.Clear();
                bucktPopCorn[popID - 1].SetActive(false);
                if(!this.bHaveCornInMachine){
                    button01.GetComponent<DragObject>().enabled = false;
                }
                else
                {
                    button01.GetComponent<DragObject>().enabled = true;
                }
                isPopCorn = false;
                isPutBuckt = false;
                break;
            // Each bucket state clears the recipe and fades the two other-size clones to alpha 0
            // over 0.5 s before destroying them. Unity compares destroyed objects equal to null,
            // so later null checks skip them.
            case P004GameState.PutSmallBucket:
                mRecipe.Clear();
                if (null != tmpMiddleBucket)
                {
                    TweenParms parms = new TweenParms();
                    parms.Prop("alpha", 0);
                    parms.OnComplete(delegate { GameObject.Destroy(tmpMiddleBucket); });
                    HOTween.To(tmpMiddleBucket.GetComponent<UISprite>(), 0.5f, parms);
                }

                if (null != tmpBigBucket)
                {
                    TweenParms parms = new TweenParms();
                    parms.Prop("alpha", 0);
                    parms.OnComplete(delegate { GameObject.Destroy(tmpBigBucket); });
                    HOTween.To(tmpBigBucket.GetComponent<UISprite>(), 0.5f, parms);
                }

                break;
            case P004GameState.PutMiddleBucket:
                mRecipe.Clear();
                if (null != tmpSmallBucket)
                {
                    TweenParms parms = new TweenParms();
                    parms.Prop("alpha", 0);
                    parms.OnComplete(delegate { GameObject.Destroy(tmpSmallBucket); });
                    HOTween.To(tmpSmallBucket.GetComponent<UISprite>(), 0.5f, parms);
                }

                if (null != tmpBigBucket)
                {
                    TweenParms parms = new TweenParms();
                    parms.Prop("alpha", 0);
                    parms.OnComplete(delegate { GameObject.Destroy(tmpBigBucket); });
                    HOTween.To(tmpBigBucket.GetComponent<UISprite>(), 0.5f, parms);
                }

                break;
            case P004GameState.PutBigBucket:
                mRecipe.Clear();
                if (null != tmpMiddleBucket)
                {
                    TweenParms parms = new TweenParms();
                    parms.Prop("alpha", 0);
                    parms.OnComplete(delegate { GameObject.Destroy(tmpMiddleBucket); });
                    HOTween.To(tmpMiddleBucket.GetComponent<UISprite>(), 0.5f, parms);
                }

                if (null != tmpSmallBucket)
                {
                    TweenParms parms = new TweenParms();
                    parms.Prop("alpha", 0);
                    parms.OnComplete(delegate { GameObject.Destroy(tmpSmallBucket); });
                    HOTween.To(tmpSmallBucket.GetComponent<UISprite>(), 0.5f, parms);
                }

                break;
            default:
                break;
        }
        // The new state is stored after the side effects have run.
        this.mGameState = state;
    }

    #endregion

    #region 动态生成桶

    /// <summary>
    /// 动态生成桶
    /// </summary>
    protected void CreateBucketByTemplate()
    {
        // Clones the bucketPos template under Screen_Bottom to make the new mDragBucket, the drop
        // target for every bucket and popcorn drop in this round.
        GameObject template = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "bucketPos");
        this.mDragBucket = (GameObject.Instantiate(template) as GameObject).GetComponent<DragObject>();
        // Dragging the finished bucket is routed through OnBucketsMoving.
        this.mDragBucket.OnMoving += OnBucketsMoving;
        this.mDragBucket.transform.parent = template.transform.parent;
        // Starts at a tenth of unit scale and grows to the template's scale.
        this.mDragBucket.transform.localScale = Vector3.one * 0.1f;//Vector3.zero时会导致报错
        this.mDragBucket.transform.localRotation = template.transform.localRotation;
        this.mDragBucket.transform.localPosition = template.transform.localPosition;

        this.mDragBucket.gameObject.SetActive(true);//为了添加脚本
        // Dragging stays off until the 0.3 s pop-in tween completes.
        this.mDragBucket.enabled = false;
        TweenParms parms = new TweenParms();
        parms.Prop("localScale", template.transform.localScale);
        parms.OnComplete(delegate
        {
            this.mDragBucket.enabled = true;
        });
        parms.Ease(EaseType.EaseOutBack);
        HOTween.To(this.mDragBucket.transform, 0.3f, parms);
    }

    #endregion
}
#endregion
