/*
 * Abstract scene controller for a pet-feeding game. A subclass only supplies GetPageNum, and that
 * value splits every setup step between the main map (wandering Rambler animals, a Setting button)
 * and a mini-game page (Guest animals, trash, a guest quota, a Pause button). Unity's Awake runs
 * SuperAwake, which builds the shared UI (menu, snapshot, event mask, gold) and reads the guide
 * flag. Start then runs SuperStart (path finding, queue, players, trash, dialog) and afterwards
 * InitGame (store hook, entry dialog or MiniStore, music). Players live in mEntityMgr. Feeding
 * goes EatFood, then guest callbacks, then ReceiveGuest, which counts guests until
 * mMaxReceptionCount ends the round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

public abstract class PBase : MonoBehaviour
{
    /// <summary>
    /// While true, LateUpdate ignores the Escape key entirely.
    /// </summary>
    public static bool IsLoading;
    /// <summary>
    /// Static, so it survives scene loads. AutoProcessEnterGame sets it, so the repeat intro dialog
    /// on the main page plays only on the first main-page entry while it is false.
    /// </summary>
    public static bool IsMainSceneRun;
    /// <summary>
    /// Overwritten in Awake with the page of whichever controller woke most recently.
    /// </summary>
    public static PageNumber LastLoadedPage = PageNumber.None;
    /// <summary>
    /// The setter returns early when the value is unchanged, so the entity manager gets Pause or
    /// Resume only on a real transition, never twice in a row.
    /// </summary>
    public bool IsPause
    {
        get { return mIsPause; }
        set
        {
            if (mIsPause == value)
            {
                return;
            }
            mIsPause = value;
            if (mIsPause)
            {
                mEntityMgr.Pause();
            }
            else
            {
                mEntityMgr.Resume();
            }
        }
    }
    public PathFinding CurPathFinding
    {
        get { return mPathFinding; }
    }
    public List<PathTile> UnobstructedPaths
    {
        get { return mUnobstructedPaths; }
    }
    public GuestQueue CurGuestQueue
    {
        get { return mGuestQueue; }
    }
    protected Gold mGold;
    protected GameObject mGameMenu;
    protected Snapshot mSnapshot;
    protected GameObject mSnapshotWaterMark;
    protected PathFinding mPathFinding;
    protected UIWidget mEventMask;
    protected Trash mTrash;
    protected GuestCountInfo mGuestInfo;
    protected TuhaoDialog mTuhaoDialog;
    protected EntiesManager mEntityMgr;
    /// <summary>
    /// Spawn positions filled by GeneratePlayerToMainSceneBegin. Each spawn removes its entry, so
    /// one batch can place at most as many players as it had free tiles.
    /// </summary>
    protected List<Vector3> mFreeTilesPos;
    protected bool mIsPause;
    protected GuestQueue mGuestQueue;
    /// <summary>
    /// Guests counted so far, capped at mMaxReceptionCount by ReceiveGuest.
    /// </summary>
    protected int mReceptionCount;
    protected int mReceptionSuccessedCount;
    /// <summary>
    /// Stays 0 on the main page because AutoInitGuestReceptionCount returns early there. As a
    /// result CanEnqueue is false and ReceiveGuest returns immediately on that page.
    /// </summary>
    protected int mMaxReceptionCount;
    /// <summary>
    /// Raised by Enqueue and compared by CanEnqueue. It is never reset in this class.
    /// </summary>
    protected int mCurrentEnqueueCount;
    protected bool mIsNewbieGuiding;
    protected GameGuide mGuide;
    protected UIAnchor mGameMenuAnchor;
    /// <summary>
    /// True while AdsUpdate is running as a repeating invoke, so OnCheckAdTimer starts or cancels
    /// it only once per change.
    /// </summary>
    protected bool mIsAdsUpdating;
    protected bool mIsOpenCheat;
    /// <summary>
    /// Created inline so UnobstructedPaths is never null, even before AutoInitPathFinding runs.
    /// </summary>
    protected List<PathTile> mUnobstructedPaths = new List<PathTile>();

    /// <summary>
    /// The containers are created first because later steps in Start use them. The guide flag is
    /// read under "IsNewbieGuiding_&lt;page&gt;" with a default of true, so a page with no saved
    /// value starts in guide mode until CompleteNewbieGuide writes false under the same key.
    /// </summary>
    protected virtual void SuperAwake()
    {
        mGuestQueue = new GuestQueue();
        mFreeTilesPos = new List<Vector3>();
        mEntityMgr = new EntiesManager();
        mIsNewbieGuiding = (bool)UserData.Instance.GetValue("IsNewbieGuiding_" + GetPageNum().ToString(), true);
        CloseTheMultiTouch();
        AutoInitPopup();
        AutoInitSnapShot();
        AutoInitSnapShotWatermark();
        AutoInitEventMask();
        AutoInitGold();
        // Runs in Awake so mMaxReceptionCount is set before AutoInitGuestInfo copies it during
        // Start.
        AutoInitGuestReceptionCount();
    }

    protected virtual void SuperStart()
    {
        // Polls the ad offset every 0.5 seconds, starting 0.1 seconds after Start.
        InvokeRepeating("OnCheckAdTimer", 0.1f, 0.5f);
        // Must run before AutoInitGuestDefaultPosition and AutoInitPlayers, because both read
        // mPathFinding.
        AutoInitPathFinding();
        AutoInitGuestDefaultPosition();
        AutoInitPlayers();
        AutoInitTrash();
        AutoInitGuestInfo();
        AutoInitDecoration();
        // The dialog must exist before InitGame, because AutoProcessEnterGame and
        // OnEnterNewbieGuide call mTuhaoDialog.Show.
        AutoInitTuhaoDialog();
        AutoInitAudioSource();
        ShowAds();
    }

    /// <summary>
    /// Called from Start after SuperStart. The store callback added here is removed again in
    /// OnDestroy.
    /// </summary>
    protected virtual void InitGame()
    {
        Store.OnStorePurchasedCallback += OnNotityPurchased;
        AutoProcessEnterGame();
        AutoPlayBackground();
        AutoInitChirstmasDisplay();
        Common.UmengEvent(Common.UmengEventType.enterGame, string.Empty, GetPageNum());
    }

    /// <summary>
    /// If "_LBLibraryUnity_" exists, it is parented to the main camera at zero local offset so it
    /// moves with the camera. Otherwise nothing happens.
    /// </summary>
    protected void AutoInitAudioSource()
    {
        GameObject unityObj = GameObject.Find("_LBLibraryUnity_");
        if (unityObj != null)
        {
            unityObj.transform.parent = Camera.main.transform;
            unityObj.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Activates the "Christmas" child under "Art" only when Common.IsChristmasDay is true. Nothing
    /// happens if that child is absent.
    /// </summary>
    protected void AutoInitChirstmasDisplay()
    {
        GameObject art = GameObject.Find("Art");
        GameObject decoration = WJUtils.FindGameObjectByNameInAllChildren(art, "Christmas");
        if (decoration != null)
        {
            decoration.SetActive(Common.IsChristmasDay());
        }
    }

    protected void AutoPlayBackground()
    {
        if (this.GetPageNum() == PageNumber.Main)
        {
            // On the main page the Christmas track replaces the normal one on Christmas day.
            WJSound2D.PlayBackgroundMusic(Common.IsChristmasDay() ? "Audio/background/MainSceneChristmas" : "Audio/background/MainScene", 1f);
        }
        else
        {
            // Random.Range with int arguments excludes the maximum, so the track suffix is always
            // 1 or 2.
            WJSound2D.PlayBackgroundMusic("Audio/background/MiniGame" + UnityEngine.Random.Range(1, 3), 1f);
        }
    }

    /// <summary>
    /// Main page: the first visit ever plays a two-part intro, a 3-second line whose callback shows
    /// a 2-second follow-up. Later visits show the page template's description only before
    /// IsMainSceneRun is set. Other pages: an unowned house without a free unlock first shows the
    /// MiniStore, whose two callbacks either go home or continue into the guide. An owned or
    /// free-unlocked house goes straight to the guide.
    /// </summary>
    protected void AutoProcessEnterGame()
    {
        GameInfoTemplate tem = GameInfoTemplate.Tem(GetPageNum().ToString());
        if (this.GetPageNum() == PageNumber.Main)
        {
            if (!(bool)UserData.Instance.GetValue("IsMainSceneTalked", false))
            {
                // Saved before the dialog opens, so the intro does not replay even if the player
                // leaves during it.
                UserData.Instance.SetValue("IsMainSceneTalked", true);
                mTuhaoDialog.Show(
                    false,
                    3f,
                    "It's Pet Food Carnival! A busy time of year.",
                    "general:016",
                    () =>
                    {
                        mTuhaoDialog.Show(false, 2f, "Let's check on these stores.", "general:016_1", null, true);
                    },
                    false
                );
            }
            else if (!IsMainSceneRun)
            {
                mTuhaoDialog.Show(true, 6f, tem.Description, tem.Sound, null, true);
            }
            // Set after both branches, so a first-ever visit also counts as the main page having
            // run.
            IsMainSceneRun = true;
        }
        else
        {
            // Same "House:<page>" key that OnClickGohome uses to clear the free-unlock flag.
            string houseName = "House:" + GetPageNum().ToString();
            if (!Common.IsItemOwned(houseName) && !WJUtils.IsGetFreeUnlocked(houseName))
            {
                // The store is centred under the "Screen_Center" anchor, which FindAndCreateAnchor
                // builds if it is missing.
                MiniStore panel = NGUITools
                    .AddChild(FindAndCreateAnchor("Screen_Center", UIAnchor.Side.Center), Resources.Load("UI/Common/Prefabs/MiniStore") as GameObject)
                    .GetComponent<MiniStore>();
                panel.name = "MiniStore";
                panel.Show(
                    GetPageNum(),
                    () =>
                    {
                        OnClickGohome();
                    },
                    () =>
                    {
                        OnEnterNewbieGuide();
                    }
                );
            }
            else
            {
                OnEnterNewbieGuide();
            }
        }
    }

    /// <summary>
    /// Invoked by name 0.6 seconds after the intro dialog closes. It rechecks page and guide state
    /// because they may change during that delay.
    /// </summary>
    protected void AutoStartNewbieGuide()
    {
        if (GetPageNum() != PageNumber.Main && IsNewbieGuiding())
        {
            OnNotifyGuideStart();
        }
    }

    /// <summary>
    /// The dialog sits under a bottom anchor and starts inactive until Show is called.
    /// </summary>
    protected void AutoInitTuhaoDialog()
    {
        mTuhaoDialog = NGUITools
            .AddChild(FindAndCreateAnchor("Screen_Bottom", UIAnchor.Side.Bottom), Resources.Load("UI/Common/Prefabs/Dialogbox") as GameObject)
            .GetComponent<TuhaoDialog>();
        mTuhaoDialog.name = "TuhaoDialog";
        mTuhaoDialog.gameObject.SetActive(false);
    }

    protected void AutoInitDecoration()
    {
        Singleton<DecorationSetting>.Instance.LoadOnce();
        Singleton<DecorationSetting>.Instance.Refresh();
    }

    /// <summary>
    /// Only mini-game pages get a guest counter. A previous counter is destroyed first so repeated
    /// calls leave one. The component is added if the prefab lacks it, and its maximum comes from
    /// mMaxReceptionCount, set in SuperAwake.
    /// </summary>
    protected void AutoInitGuestInfo()
    {
        if (this.GetPageNum() == PageNumber.Main)
            return;
        if (mGuestInfo != null)
            GameObject.Destroy(mGuestInfo.gameObject);
        GameObject gobj = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load("UI/Common/Prefabs/GuestInfo") as GameObject);
        gobj.name = "GuestInfo";
        mGuestInfo = gobj.GetComponent<GuestCountInfo>();
        if (mGuestInfo == null)
        {
            mGuestInfo = gobj.AddComponent<GuestCountInfo>();
        }
        mGuestInfo.MaxGuestCount = mMaxReceptionCount;
    }

    protected void AutoInitGuestReceptionCount()
    {
        if (this.GetPageNum() == PageNumber.Main)
        {
            return;
        }
        mMaxReceptionCount = Singleton<GameRating>.Instance.QueryMaxGuest(GetPageNum());
    }

    /// <summary>
    /// Hooks the trash's begin and end events to the virtual notify methods. If "Trash" is missing,
    /// an error is logged and mTrash stays null, which TakeoutTheTrash checks for.
    /// </summary>
    protected void AutoInitTrash()
    {
        if (this.GetPageNum() == PageNumber.Main)
            return;
        GameObject gobj = GameObject.Find("Trash");
        if (gobj != null)
        {
            mTrash = gobj.GetComponent<Trash>();
        }
        if (mTrash != null)
        {
            mTrash.OnTakeoutEnd += OnNotifyTakeoutTheTrashEnd;
            mTrash.OnTakeoutBegin += OnNotifyTakeoutTheTrashBegin;
        }
        else
        {
            Debug.LogError("No Trash GameObject!!!!!!!");
        }
    }

    /// <summary>
    /// The queue ends come from the "left" and "right" children of Art, flattened to y = 0. Tile
    /// size z comes from mPathFinding, which is why path finding is set up first.
    /// </summary>
    protected void AutoInitGuestDefaultPosition()
    {
        if (this.GetPageNum() == PageNumber.Main)
            return;
        Vector3 posL,
            posR;
        GameObject art = GameObject.Find("Art");
        posL = WJUtils.FindGameObjectByNameInAllChildren(art, "left").transform.position;
        posR = WJUtils.FindGameObjectByNameInAllChildren(art, "right").transform.position;
        posL.y = 0f;
        posR.y = 0f;
        mGuestQueue.Init(posL, posR, mPathFinding.TileSize.z);
    }

    /// <summary>
    /// The mask is a full-screen widget with a 9999x9999 collider at depth 999 that swallows
    /// touches while active. It starts inactive, and SetSceneTouchEnable toggles it.
    /// </summary>
    protected void AutoInitEventMask()
    {
        if (mEventMask != null)
            GameObject.Destroy(mEventMask);
        mEventMask = NGUITools.AddChild<UIWidget>(GameObject.Find("UI Root"));
        mEventMask.gameObject.AddComponent<BoxCollider>().size = new Vector3(9999f, 9999f);
        mEventMask.depth = 999;
        mEventMask.name = "Event Mask";
        mEventMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// Main page: one Rambler per type (seven), then sixteen inactive Ramblers buffered, then one
    /// Rambler brought in every 8 seconds, the first after 8 seconds. Other pages: eight Guests,
    /// with Raccon listed twice. Each spawn takes one free tile, so spawns beyond the free-tile
    /// count are skipped silently.
    /// </summary>
    protected void AutoInitPlayers()
    {
        if (GetPageNum() == PageNumber.Main)
        {
            GeneratePlayerToMainSceneBegin();
            GeneratePlayerToMainScene<Rambler>(EntityType.Dog);
            GeneratePlayerToMainScene<Rambler>(EntityType.Cat);
            GeneratePlayerToMainScene<Rambler>(EntityType.Bunny);
            GeneratePlayerToMainScene<Rambler>(EntityType.Raccon);
            GeneratePlayerToMainScene<Rambler>(EntityType.Monkey);
            GeneratePlayerToMainScene<Rambler>(EntityType.Tortoise);
            GeneratePlayerToMainScene<Rambler>(EntityType.Tuhao);
            GenerateNewRamblerInBuffer();
            InvokeRepeating("GenerateNewRamblerEnterScene", 8f, 8f);
        }
        else
        {
            GeneratePlayerToMainSceneBegin();
            GeneratePlayerToMainScene<Guest>(EntityType.Dog);
            GeneratePlayerToMainScene<Guest>(EntityType.Monkey);
            GeneratePlayerToMainScene<Guest>(EntityType.Cat);
            GeneratePlayerToMainScene<Guest>(EntityType.Tortoise);
            GeneratePlayerToMainScene<Guest>(EntityType.Bunny);
            GeneratePlayerToMainScene<Guest>(EntityType.Raccon);
            GeneratePlayerToMainScene<Guest>(EntityType.Raccon);
            GeneratePlayerToMainScene<Guest>(EntityType.Tuhao);
        }
    }

    /// <summary>
    /// Gets or adds PathFinding on "Art". It then turns every "Art/House" child whose name starts
    /// with "point" into a tile index. Only indexes inside the tile array whose tile has Occupied
    /// == 0 are kept as PathTiles marked not occupied. For example, a point that maps to -1, or
    /// onto an occupied tile, is dropped.
    /// </summary>
    protected void AutoInitPathFinding()
    {
        GameObject art = GameObject.Find("Art");
        if (art != null)
        {
            mPathFinding = art.GetComponent<PathFinding>();
            if (mPathFinding == null)
            {
                mPathFinding = art.AddComponent<PathFinding>();
            }
        }
        else
        {
            Debug.LogError("No Art Node!!!");
        }
        Tile[] tiles = mPathFinding.GetTiles();
        GameObject house = GameObject.Find("Art/House");
        // Cleared first so calling this again does not duplicate entries.
        mUnobstructedPaths.Clear();
        for (int i = 0; i < house.transform.childCount; i++)
        {
            if (house.transform.GetChild(i).name.StartsWith("point"))
            {
                int pathIndex = mPathFinding.CalcIndex(house.transform.GetChild(i).transform.position);
                if (pathIndex >= 0 && pathIndex < tiles.Length && tiles[pathIndex].Occupied == 0)
                    mUnobstructedPaths.Add(new PathTile(pathIndex, false));
            }
        }
    }

    /// <summary>
    /// Replaces any earlier gold display. The name "Gold_Information" is one of the anchor names
    /// AdsUpdate passes on, so it must stay in step.
    /// </summary>
    protected void AutoInitGold()
    {
        if (mGold != null)
            GameObject.Destroy(mGold.gameObject);
        GameObject gobj = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load("UI/Common/Prefabs/Gold") as GameObject);
        gobj.name = "Gold_Information";
        mGold = gobj.GetComponent<Gold>();
    }

    /// <summary>
    /// The name "GameMenu" is also used by AdsUpdate. The main page hides Pause and wires Setting;
    /// other pages hide Setting and wire Pause. Each onClick list is cleared before a handler is
    /// added, so only one handler per button remains. EventDelegate binds by method name, so
    /// renaming OnClickSetting, OnClickPause or OnClickMoreGame breaks these buttons.
    /// </summary>
    protected void AutoInitPopup()
    {
        if (mGameMenu != null)
            GameObject.Destroy(mGameMenu);
        mGameMenu = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load("UI/Common/Prefabs/GameMenu") as GameObject);
        mGameMenu.name = "GameMenu";
        mGameMenuAnchor = mGameMenu.GetComponent<UIAnchor>();
        UIButton btnSetting = WJUtils.FindGameObjectByName(mGameMenu, "Setting").GetComponent<UIButton>();
        UIButton btnPause = WJUtils.FindGameObjectByName(mGameMenu, "Pause").GetComponent<UIButton>();
        UIButton btnMoreGame = WJUtils.FindGameObjectByName(mGameMenu, "MoreGame").GetComponent<UIButton>();
        if (GetPageNum() == PageNumber.Main)
        {
            btnPause.gameObject.SetActive(false);
            btnSetting.onClick.Clear();
            btnSetting.onClick.Add(new EventDelegate(this, "OnClickSetting"));
        }
        else
        {
            btnSetting.gameObject.SetActive(false);
            btnPause.onClick.Clear();
            btnPause.onClick.Add(new EventDelegate(this, "OnClickPause"));
        }
        btnMoreGame.onClick.Clear();
        btnMoreGame.onClick.Add(new EventDelegate(this, "OnClickMoreGame"));
        // The MoreGame handler is still wired but the button is hidden when the feature is
        // disabled.
        if (!WJUtils.IsMoreGameEnabled())
        {
            btnMoreGame.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces any earlier snapshot panel and routes its close event to OnSnapshotClickClose.
    /// </summary>
    protected void AutoInitSnapShot()
    {
        if (mSnapshot != null)
            GameObject.Destroy(mSnapshot.gameObject);
        string prefabPath = "UI/Base/Prefabs/Snapshot";
        GameObject gobj = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load(prefabPath) as GameObject);
        gobj.name = "Snapshot";
        mSnapshot = gobj.GetComponent<Snapshot>();
        mSnapshot.OnClickClose += OnSnapshotClickClose;
    }

    /// <summary>
    /// The watermark stays hidden here. DoSnapshot passes it to the watermark helpers during a
    /// capture.
    /// </summary>
    protected void AutoInitSnapShotWatermark()
    {
        if (mSnapshotWaterMark != null)
            GameObject.Destroy(mSnapshotWaterMark.gameObject);
        string prefabPath = "UI/Base/Prefabs/SnapshotWaterMark";
        mSnapshotWaterMark = NGUITools.AddChild(GameObject.Find("UI Root"), Resources.Load(prefabPath) as GameObject);
        mSnapshotWaterMark.name = "SnapshotWaterMark";
        mSnapshotWaterMark.SetActive(false);
    }

    /// <summary>
    /// Undoes the subscription made in InitGame, so a destroyed controller no longer receives
    /// purchase callbacks.
    /// </summary>
    void OnDestroy()
    {
        Store.OnStorePurchasedCallback -= OnNotityPurchased;
    }

    /// <summary>
    /// Runs every 0.03 seconds while the ad offset is changing. "GuestInfo" is added only on
    /// mini-game pages, because only they create it.
    /// </summary>
    protected void AdsUpdate()
    {
        string[] anchorNames;
        if (GetPageNum() == PageNumber.Main)
        {
            anchorNames = new string[] { "GameMenu", "Gold_Information" };
        }
        else
        {
            anchorNames = new string[] { "GameMenu", "Gold_Information", "GuestInfo" };
        }
        Common.SetUIAnchorOffsetByAds(anchorNames);
    }

    /// <summary>
    /// The menu anchor's y offset counts as settled when it is below -49 with the ad visible, or
    /// above -1 with it hidden; in either case the repeating AdsUpdate is cancelled. Otherwise
    /// AdsUpdate is started once. Example: the ad is visible and the offset is -20, so AdsUpdate
    /// runs until the offset drops below -49.
    /// </summary>
    protected void OnCheckAdTimer()
    {
        float offY = mGameMenuAnchor.pixelOffset.y;
        if ((offY < -49f && Common.IsAdsReallyVisible()) || (offY > -1f && !Common.IsAdsReallyVisible()))
        {
            if (mIsAdsUpdating)
            {
                mIsAdsUpdating = false;
                CancelInvoke("AdsUpdate");
            }
        }
        else
        {
            if (!mIsAdsUpdating)
            {
                InvokeRepeating("AdsUpdate", 0.03f, 0.03f);
                mIsAdsUpdating = true;
            }
        }
    }

    /// <summary>
    /// Escape on the main page loads HomeScene, and on other pages goes home to MainScene. For
    /// PageNumber.None it calls the shared WJUtils action.
    /// </summary>
    void LateUpdate()
    {
        if (IsLoading)
            return;
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (this.GetPageNum() == PageNumber.Main)
            {
                GotoScene("HomeScene");
            }
            else if (this.GetPageNum() != PageNumber.None)
            {
                OnGobackClick();
            }
            else
            {
                WJUtils.CallAction_Void(16, string.Empty);
            }
        }
    }

    protected void OnGobackClick()
    {
        OnClickGohome();
    }

    /// <summary>
    /// Hides ads and starts loading MainScene (GotoScene also blocks touches), then fires
    /// OnNotifyGohome. On mini-game pages it clears the house's free-unlock flag, which
    /// AutoProcessEnterGame checks on the next entry.
    /// </summary>
    protected void OnClickGohome()
    {
        HideAds();
        GotoScene("MainScene");
        Common.ShowChartBoost(false, false);
        OnNotifyGohome();
        if (this.GetPageNum() != PageNumber.Main && this.GetPageNum() != PageNumber.None)
        {
            string houseName = "House:" + GetPageNum().ToString();
            WJUtils.SetGetFreeUnlocked(houseName, false);
        }
    }

    protected void OnClickTakePhoto()
    {
        // Started by string name, so the coroutine method must keep the name DoSnapshot.
        StartCoroutine("DoSnapshot");
    }

    protected void OnSnapshotClickClose()
    {
        OnNotifySnapshotClose();
        Common.ShowChartBoost(true, false);
    }

    protected void OnClickResume()
    {
        IsPause = false;
    }

    /// <summary>
    /// Shows the pause panel with photo, resume and quit callbacks, then pauses. A photo taken from
    /// here leaves the game paused until OnNotifySnapshotClose calls OnClickResume.
    /// </summary>
    protected void OnClickPause()
    {
        PausePanel.ShowPanel(
            OnClickTakePhoto,
            OnClickResume,
            delegate
            {
                Common.UmengEvent(Common.UmengEventType.exitGame, string.Empty, GetPageNum());
                OnClickGohome();
            }
        );
        IsPause = true;
    }

    protected void OnClickMoreGame()
    {
        WJUtils.ShowMoreGameDialog("YOUR_MORE_GAME_APP_ID", "market://search?q=examplestudio&c=apps");
    }

    protected virtual void OnClickSetting() { }

    /// <summary>
    /// Does nothing when not guiding. Otherwise it shows the page description for 6 seconds, and
    /// its close callback schedules AutoStartNewbieGuide 0.6 seconds later.
    /// </summary>
    protected void OnEnterNewbieGuide()
    {
        GameInfoTemplate tem = GameInfoTemplate.Tem(GetPageNum().ToString());
        if (IsNewbieGuiding())
        {
            mTuhaoDialog.Show(
                false,
                6f,
                tem.Description,
                tem.Sound,
                delegate
                {
                    Invoke("AutoStartNewbieGuide", 0.6f);
                },
                true
            );
        }
    }

    /// <summary>
    /// Drives every page branch in this class: Main against any other page, with None given its own
    /// handling in LateUpdate and OnClickGohome.
    /// </summary>
    protected abstract PageNumber GetPageNum();

    /// <summary>
    /// Before a capture, the ads, menu, gold and any "AdsMask" are hidden and touches are blocked.
    /// </summary>
    protected virtual void OnNotifySnapshotBefore()
    {
        HideAds();
        mGameMenu.gameObject.SetActive(false);
        mGold.gameObject.SetActive(false);
        GameObject ads = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "AdsMask");
        if (ads != null)
        {
            ads.SetActive(false);
        }
        SetSceneTouchEnable(false);
    }

    /// <summary>
    /// Restores the menu, gold and mask and re-enables touch. Ads come back only in
    /// OnNotifySnapshotClose, through ShowAdsLastPos.
    /// </summary>
    protected virtual void OnNotifySnapshotAfter()
    {
        mGameMenu.gameObject.SetActive(true);
        mGold.gameObject.SetActive(true);
        GameObject ads = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "AdsMask");
        if (ads != null)
        {
            ads.SetActive(true);
        }
        SetSceneTouchEnable(true);
    }

    /// <summary>
    /// Unpauses because the pause panel set IsPause to true before the photo was taken.
    /// </summary>
    protected virtual void OnNotifySnapshotClose()
    {
        Common.ShowAdsLastPos();
        OnClickResume();
    }

    protected virtual void OnNotityPurchased() { }

    protected virtual void OnNotifyTakeoutTheTrashBegin() { }

    protected virtual void OnNotifyTakeoutTheTrashEnd() { }

    /// <summary>
    /// EatFood returns early on a failed feed during the guide, so through EatFood the guide
    /// completes only on a successful feed. The stage names are passed as strings and must match
    /// the guest stage names.
    /// </summary>
    protected virtual void OnNotifyEatFoodBegin(bool issucceed, Guest guest)
    {
        if (IsNewbieGuiding())
        {
            CompleteNewbieGuide();
        }
        if (issucceed)
        {
            guest.SetNextStage("GuestStageEat");
        }
        else
        {
            guest.IsEatAngry = true;
            guest.SetNextStage("GuestStageAngry");
        }
    }

    protected virtual void OnNotifyEatFoodEnd(bool issucceed, Guest guest) { }

    /// <summary>
    /// The default offers no content, an empty Recipe and a scale of 1. ShowRecipe forwards to this
    /// method, so pages override it.
    /// </summary>
    protected virtual void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
    {
        content = null;
        recipe = new Recipe();
        scale = 1f;
    }

    /// <summary>
    /// The Launch* helpers do nothing until this sets mGuide.
    /// </summary>
    protected virtual void OnNotifyGuideStart()
    {
        mGuide = GameGuide.Generate();
    }

    protected virtual void OnNotifyGuideEnd()
    {
        mGuide.Remove();
    }

    protected virtual void OnNotifyGohome() { }

    protected virtual void OnNotifyGameCompleted() { }

    /// <summary>
    /// Hides the UI, plays the shutter sound and yields at least one frame so the hidden state is
    /// drawn. It then starts the watermark and waits 0.6 seconds. The texture shown is the one
    /// AppendWatermark returns, after which the UI is restored.
    /// </summary>
    IEnumerator DoSnapshot()
    {
        OnNotifySnapshotBefore();
        WJSound2D.PlayEffectOneShot("Audio/2d/camera", 1f);
        yield return new WaitForSeconds(0.0f);
        Texture2D texture = WJUtils.CaptureScreen();
        WJUtils.AppendWatermarkBegin(mSnapshotWaterMark);
        yield return new WaitForSeconds(0.6f);
        texture = WJUtils.AppendWatermark(mSnapshotWaterMark);
        LBSnapshot.Current.ShowSnapshot(texture);
        OnNotifySnapshotAfter();
        Common.UmengEvent(Common.UmengEventType.useCamera, string.Empty, PageNumber.None);
    }

    /// <summary>
    /// Feeds the first ready guest whose mouth is under 100 NGUI units from the dragged object.
    /// Guest.EatFood decides success. A failed feed during the guide returns false and leaves the
    /// object draggable. Otherwise the object is detached into UI Root and animated: success goes
    /// to the hand, then the mouth, then shrinks; failure grows and tints. The method returns true;
    /// it returns false when no guest is close enough. Example: mouth at (200,100) and object at
    /// (260,180) are exactly 100 apart, so there is no match.
    /// </summary>
    protected bool EatFood(DragObject obj, Recipe recipe)
    {
        List<Player> players = mEntityMgr.GetPlayers();
        for (int i = 0; i < players.Count; i++)
        {
            Guest g = players[i] as Guest;
            if (g != null && g.IsReadyEatFood)
            {
                // The mouth is projected through the main camera, because the guest is in the 3D
                // scene. The object is projected through the UI camera, because it is an NGUI
                // widget. Both are converted to NGUI units with z zeroed so only screen distance
                // counts.
                Vector3 posMouth = WJUtils.Pixel2Ngui(Camera.main.WorldToScreenPoint(g.MouthLocation.transform.position));
                posMouth.z = 0;
                Vector3 posObj = WJUtils.Pixel2Ngui(UICamera.mainCamera.WorldToScreenPoint(obj.transform.position));
                posObj.z = 0;
                if ((posMouth - posObj).magnitude < 100f)
                {
                    bool ret = g.EatFood(recipe);
                    if (IsNewbieGuiding() && ret == false)
                    {
                        return false;
                    }
                    obj.enabled = false;
                    obj.RemoveEventFocus();
                    obj.transform.parent = GameObject.Find("UI Root").transform;
                    obj.gameObject.name = "Eatting";
                    if (ret)
                    {
                        g.StayTime += 0.5f;
                        // Main-camera screen point to UI-camera world point, because the object is
                        // now parented under UI Root. The mouth is recomputed in the tween
                        // callback since the guest may have moved.
                        posMouth = Camera.main.WorldToScreenPoint(g.HandLocation.transform.position);
                        posMouth.z = 0;
                        posMouth = UICamera.mainCamera.ScreenToWorldPoint(posMouth);
                        TweenParms param = new TweenParms();
                        param
                            .Prop("position", posMouth)
                            .Prop("localScale", Vector3.one * 0.5f)
                            .OnComplete(
                                delegate
                                {
                                    obj.TouchIncreaseZorder = 50;
                                    obj.IncreaseZorder(obj.gameObject, true);
                                    posMouth = Camera.main.WorldToScreenPoint(g.MouthLocation.transform.position);
                                    posMouth.z = 0;
                                    posMouth = UICamera.mainCamera.ScreenToWorldPoint(posMouth);
                                    OnNotifyEatFoodBegin(ret, g);
                                    param = new TweenParms()
                                        .Prop("position", posMouth)
                                        .OnComplete(
                                            delegate
                                            {
                                                param = new TweenParms()
                                                    .Prop("localScale", Vector3.one * 0.001f)
                                                    .OnComplete(
                                                        delegate
                                                        {
                                                            Destroy(obj.gameObject);
                                                            OnNotifyEatFoodEnd(ret, g);
                                                        }
                                                    )
                                                    .Ease(EaseType.EaseInOutBack);
                                                HOTween.To(obj.transform, 0.6f, param);
                                                WJNGUITools.FadeOutChildren(obj.gameObject, 1.2f, true, true);
                                            }
                                        );
                                    HOTween.To(obj.transform, 0.8f, param);
                                }
                            );
                        HOTween.To(obj.transform, 0.3f, param);
                        return true;
                    }
                    else
                    {
                        // Failure notifies at once, then scales to 2x over 0.3 seconds with a
                        // reddish tint before destroying the object and notifying the end.
                        OnNotifyEatFoodBegin(ret, g);
                        TweenParms eatParam = new TweenParms()
                            .Prop("localScale", Vector3.one * 2f)
                            .OnComplete(
                                delegate
                                {
                                    Destroy(obj.gameObject);
                                    OnNotifyEatFoodEnd(ret, g);
                                }
                            );
                        HOTween.To(obj.transform, 0.3f, eatParam);
                        WJNGUITools.TintToChildren(obj.gameObject, new Color(1f, 0.5f, 0.5f, 0f), 0.3f);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Disabled while guiding or when no trash exists. The sound plays only when Takeout reports
    /// success.
    /// </summary>
    protected bool TakeoutTheTrash(DragObject obj)
    {
        bool ret = false;
        if (mTrash != null && !IsNewbieGuiding())
        {
            ret = mTrash.Takeout(obj);
            if (ret)
            {
                Common.PlaySoundEffect("P001:005");
            }
        }
        return ret;
    }

    protected void SetSceneTouchEnable(bool enable)
    {
        // An active mask blocks touches, so enable = true hides it.
        mEventMask.gameObject.SetActive(!enable);
    }

    protected void GotoScene(string sceneName)
    {
        // Touches are blocked before the load starts, so no input reaches this scene during the
        // transition.
        SetSceneTouchEnable(false);
        LoadingScene.GotoScene(sceneName);
    }

    protected void ShowAds()
    {
        Common.ShowAds(Common.AdsPosition.Top);
    }

    protected void HideAds()
    {
        WJUtils.HideAds();
    }

    protected void OpenTheMultiTouch()
    {
        UICamera[] cam = GameObject.FindObjectsOfType<UICamera>();
        for (int i = 0; i < cam.Length; i++)
        {
            cam[i].allowMultiTouch = true;
        }
    }

    protected void CloseTheMultiTouch()
    {
        // Called from SuperAwake, so every UICamera present at that point starts single-touch.
        UICamera[] cam = GameObject.FindObjectsOfType<UICamera>();
        for (int i = 0; i < cam.Length; i++)
        {
            cam[i].allowMultiTouch = false;
        }
    }

    /// <summary>
    /// Finds the anchor by name under "UI Root" or creates it at unit scale. A UIAnchor is added
    /// only when missing, so an existing anchor keeps its own side.
    /// </summary>
    protected GameObject FindAndCreateAnchor(string name, UIAnchor.Side side)
    {
        GameObject uiroot = GameObject.Find("UI Root");
        GameObject goanchor = WJUtils.FindGameObjectByName(uiroot, name);
        if (goanchor == null)
        {
            goanchor = new GameObject();
            goanchor.name = name;
            goanchor.transform.parent = uiroot.transform;
            goanchor.transform.localScale = Vector3.one;
        }
        if (goanchor.GetComponent<UIAnchor>() == null)
        {
            goanchor.AddComponent<UIAnchor>().side = side;
        }
        return goanchor;
    }

    /// <summary>
    /// Returns the first ready guest in player order, or null. The variable is reset each pass so a
    /// non-ready guest is never returned.
    /// </summary>
    protected Guest QueryReadyGuest()
    {
        Guest targetGuest = null;
        List<Player> players = mEntityMgr.GetPlayers();
        for (int i = 0; i < players.Count; i++)
        {
            targetGuest = players[i] as Guest;
            if (targetGuest != null && targetGuest.IsReadyEatFood)
            {
                break;
            }
            targetGuest = null;
        }
        return targetGuest;
    }

    protected void LaunchGuideWaiting()
    {
        if (mGuide != null)
        {
            mGuide.LaunchGuideWaiting();
        }
    }

    /// <summary>
    /// Same as the full overload with a zero display offset.
    /// </summary>
    protected void LaunchGuideMove(GameObject src, Vector3 srcOffset, GameObject des, Vector3 desOffset, float scale = 1f, bool needPressUp = false)
    {
        LaunchGuideMove(src, srcOffset, des, desOffset, Vector3.zero, scale, needPressUp);
    }

    protected void LaunchGuideMove(
        GameObject src,
        Vector3 srcOffset,
        GameObject des,
        Vector3 desOffset,
        Vector3 displayOffset,
        float scale = 1f,
        bool needPressUp = false
    )
    {
        if (mGuide != null)
        {
            mGuide.LaunchGuideMove(src, srcOffset, des, desOffset, displayOffset, scale, needPressUp);
        }
    }

    protected void LaunchGuideClick(GameObject src, Vector3 srcOffset, float scale = 1f)
    {
        LaunchGuideClick(src, srcOffset, Vector3.zero, scale);
    }

    protected void LaunchGuideClick(GameObject src, Vector3 srcOffset, Vector3 displayOffset, float scale = 1f)
    {
        if (mGuide != null)
        {
            mGuide.LaunchGuideClick(src, srcOffset, displayOffset, scale);
        }
    }

    /// <summary>
    /// Saves false under the same key SuperAwake reads, so the guide does not restart on later
    /// visits, then removes the guide.
    /// </summary>
    protected void CompleteNewbieGuide()
    {
        UserData.Instance.SetValue("IsNewbieGuiding_" + GetPageNum().ToString(), false);
        mIsNewbieGuiding = false;
        OnNotifyGuideEnd();
    }

    protected void GenerateNewRamblerInBuffer()
    {
        // Pre-creates sixteen inactive Ramblers for GetFreeOrRndCreate to draw on.
        for (int i = 0; i < 16; i++)
        {
            mEntityMgr.RndCreateInBuffer<Rambler>(this).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Skipped while paused. The Rambler is either reused or newly created, placed outside the left
    /// map edge, and then told to enter.
    /// </summary>
    protected void GenerateNewRamblerEnterScene()
    {
        if (IsPause)
            return;
        Rambler r = mEntityMgr.GetFreeOrRndCreate<Rambler>(this);
        r.transform.position = r.QueryLeftMapOutsidePoint();
        r.EnterMap();
    }

    protected void GeneratePlayerToMainSceneBegin()
    {
        mFreeTilesPos.Clear();
        // Replaces the list with the current free tiles before a spawn batch.
        mFreeTilesPos = mPathFinding.FindFreeTiles();
    }

    /// <summary>
    /// Picks a random free tile, creates and places the player, and adds a random 0 to template
    /// StayTime, using the Christmas template on Christmas day. The tile is then removed so no two
    /// players share it. With no free tiles left, nothing spawns.
    /// </summary>
    protected void GeneratePlayerToMainScene<T>(EntityType type)
        where T : Player
    {
        if (mFreeTilesPos.Count > 0)
        {
            Vector3 rndPos;
            int rndIndex = UnityEngine.Random.Range(0, mFreeTilesPos.Count);
            rndPos = mFreeTilesPos[rndIndex];
            T player = mEntityMgr.Create<T>(type, this);
            player.transform.position = rndPos;
            player.StayTime += UnityEngine.Random.Range(
                0f,
                Common.IsChristmasDay() ? AnimalChirstmasTemplate.Tem(type.ToString()).StayTime : AnimalTemplate.Tem(type.ToString()).StayTime
            );
            player.Enter();
            mFreeTilesPos.RemoveAt(rndIndex);
        }
    }

    /// <summary>
    /// Example: max 10 and 10 already enqueued gives false. On the main page max is 0, so this is
    /// always false.
    /// </summary>
    public bool CanEnqueue()
    {
        return mCurrentEnqueueCount < mMaxReceptionCount;
    }

    public void Enqueue()
    {
        mCurrentEnqueueCount++;
    }

    public void ShowRecipe(out GameObject content, out float scale, out Recipe recipe)
    {
        OnNotifyShowRecipe(out content, out scale, out recipe);
    }

    /// <summary>
    /// A Tuhao pays 5 and any other guest pays 1, multiplied by the page's GuestRewards. Example:
    /// GuestRewards 3 gives 15 for a Tuhao and 3 otherwise. The first call animates from the
    /// guest's hand; the second shows "+N" in green.
    /// </summary>
    public void Pay(Guest guest)
    {
        int goldCount = (guest.Type == EntityType.Tuhao) ? 5 : 1;
        goldCount *= GameInfoTemplate.Tem(GetPageNum().ToString()).GuestRewards;
        mGold.PlusGold(guest.HandLocation.gameObject, 3, 0, 0.6f, true);
        mGold.PlusGold(goldCount, new Color(0.6f, 1, 0f), "+", 3f, 1f, false);
    }

    public void Getgold(GameObject position, int showtimes, int goldcount)
    {
        mGold.PlusGold(position, showtimes, 0, 1f);
        mGold.PlusGold(goldcount, new Color(0.6f, 1, 0f), "+", 3f, 0.6f, false);
    }

    /// <summary>
    /// Returns at once once the count reaches the maximum. Otherwise it counts the guest, and the
    /// success only when issuccessed is true. On reaching the maximum it logs, fires
    /// OnNotifyGameCompleted, pauses, and runs a 2-second tween of GuestInfo to its own position as
    /// a delay before the evaluation panel. Example: max 10, the tenth call ends the round and an
    /// eleventh does nothing.
    /// </summary>
    public void ReceiveGuest(bool issuccessed)
    {
        if (mReceptionCount == mMaxReceptionCount)
        {
            return;
        }
        if (mReceptionCount < mMaxReceptionCount)
        {
            mGuestInfo.AddGuest();
            mReceptionCount++;
            if (issuccessed)
                mReceptionSuccessedCount++;
        }
        if (mReceptionCount == mMaxReceptionCount)
        {
            Common.UmengEvent(Common.UmengEventType.playGame, string.Empty, GetPageNum());
            OnNotifyGameCompleted();
            TweenParms param = new TweenParms()
                .Prop("localPosition", mGuestInfo.transform.localPosition)
                .OnComplete(
                    delegate
                    {
                        EvaluatePanel.Show(
                            GetPageNum(),
                            mReceptionSuccessedCount,
                            delegate(bool isupgrade)
                            {
                                if (isupgrade)
                                {
                                    // Records the upgraded page on MainScene before going home.
                                    MainScene.LastUpgradePage = GetPageNum();
                                }
                                OnClickGohome();
                            }
                        );
                    }
                );
            HOTween.To(mGuestInfo.transform, 2f, param);
            IsPause = true;
        }
    }

    public bool IsNewbieGuiding()
    {
        return mIsNewbieGuiding;
    }

    /// <summary>
    /// A tile index paired with an occupied flag. AutoInitPathFinding always creates these as not
    /// occupied.
    /// </summary>
    public class PathTile
    {
        public int Index;
        public bool IsOccupied;

        public PathTile(int index, bool isOccupied)
        {
            Index = index;
            IsOccupied = isOccupied;
        }
    }

    /// <summary>
    /// Adds a GUILayer to "Main Camera" when an "FPS Counter" object exists. It records
    /// LastLoadedPage, then runs SuperAwake. The method is private, so subclasses customise setup
    /// by overriding SuperAwake.
    /// </summary>
    private void Awake()
    {
        if (GameObject.Find("FPS Counter"))
        {
            GameObject main = GameObject.Find("Main Camera");
            if (!main.GetComponent<GUILayer>())
            {
                main.AddComponent<GUILayer>();
            }
        }
        LastLoadedPage = GetPageNum();
        SuperAwake();
    }

    /// <summary>
    /// SuperStart must finish before InitGame, because InitGame uses the dialog that SuperStart
    /// creates.
    /// </summary>
    private void Start()
    {
        SuperStart();
        InitGame();
    }

    private void OnGUI() { }
}
