/*
 * Runs a cake-building page. The player drags one of four cakes onto a dish, then one of six cream
 * bottles, then one of six seasonings, and each drop adds a key built from the item's name to
 * mRecipe. Dragging the finished dish then serves it through EatFood, which checks mRecipe against
 * the random order from OnNotifyShowRecipe. Move handlers are attached stage by stage: cakes from
 * the start, bottles after a cake lands, seasonings once the cream animation ends. Cream then
 * removes the cake and bottle handlers. After each serving or trash, SetGameState(Start) resets
 * the recipe, handlers and flags, and CreateDishByTemplate grows a fresh dish.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Plugins;

public class P009Scene : PBase
{
    /// <summary>
    /// Start covers building the dish. Completed is set once a seasoning is recorded, and only in
    /// Completed does dragging the dish try EatFood.
    /// </summary>
    public enum P009GameState
    {
        Start,
        Completed,
    };

    public UIAtlas P009Atlas;

    /// <summary>
    /// Ingredients on the current dish, with keys such as "cake003" or "Cream002". The drop
    /// handlers fill it and SetGameState(Start) clears it.
    /// </summary>
    protected Recipe mRecipe;
    /// <summary>
    /// The four cakes, six seasonings and six cream bottles the player drags. A list index is the
    /// number in the child's name minus one.
    /// </summary>
    private List<DragItem> mCake = new List<DragItem>();
    private List<DragItem> mSeasoning = new List<DragItem>();
    private List<DragItem> mBottle = new List<DragItem>();
    /// <summary>
    /// Templates cloned when an ingredient lands. cream holds six shapes indexed by CreamID-1, and
    /// season holds the results for seasonings 4 to 6, indexed by SeasonID-4.
    /// </summary>
    private List<GameObject> cream = new List<GameObject>();
    private List<GameObject> season = new List<GameObject>();
    /// <summary>
    /// The three fruit objects whose sprite names are switched once cream has been added.
    /// </summary>
    private List<GameObject> fruitSeason = new List<GameObject>();
    /// <summary>
    /// Cakes replaced on the dish, queued so OnCakeGoBack can destroy them together. The first drop
    /// adds null, because currCake starts empty.
    /// </summary>
    private List<GameObject> allCake = new List<GameObject>();

    /// <summary>
    /// Previous and current clones in the dish; the previous one is faded out when its original
    /// returns.
    /// </summary>
    private GameObject preCake, currCake,
                preSeason, currSeason;
    /// <summary>
    /// Numbers parsed from the dragged item's name, so "03" gives 3. They stay 0 before the first
    /// drop and SetGameState does not reset them.
    /// </summary>
    private int CreamID, SeasonID, CakeID;
    /// <summary>
    /// isRegBottleAction stops bottle handlers from being attached again on a later cake drop.
    /// isCanMoveCake blocks cake drops while a dish is spawning, eaten or thrown away.
    /// </summary>
    private bool isRegBottleAction, isRegSeasoningAction,isCanMoveDish=true,isCanMoveCake = true;

    protected P009GameState mGameState;
    protected DragObject mDish;
    /// <summary>
    /// Set once a cake is on the dish; from then on, dragging the dish can call TakeoutTheTrash.
    /// </summary>
    private bool isCanTakeOut;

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

        mRecipe = new Recipe();
        // Must run before CreateDishByTemplate, which enables the cakes in mCake.
        InitAll();

        CreateDishByTemplate();
    }

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P009;
    }

    protected override void OnNotifyTakeoutTheTrashBegin()
    {
        base.OnNotifyTakeoutTheTrashBegin();
        // CreateDishByTemplate turns cake drops back on when the next dish has finished growing.
        isCanMoveCake = false;
    }

    protected override void OnNotifyTakeoutTheTrashEnd()
    {
        base.OnNotifyTakeoutTheTrashEnd();

        // Handlers and recipe are reset before the new dish is cloned, so building restarts at the
        // cake stage.
        SetGameState(P009GameState.Start);
        CreateDishByTemplate();
    }

    protected override void OnNotifyEatFoodBegin(bool issucceed, Guest guest)
    {
        base.OnNotifyEatFoodBegin(issucceed, guest);
        isCanMoveCake = false;
    }

    protected override void OnNotifyEatFoodEnd(bool issucceed, Guest guest)
    {
        base.OnNotifyEatFoodEnd(issucceed, guest);

        SetGameState(P009GameState.Start);
        CreateDishByTemplate();
    }

    protected override void OnNotifyGuideStart()
    {
        base.OnNotifyGuideStart();
        // The first hint points from cake 01 to the dish, matching the guided recipe, which forces
        // cake index 0.
        LaunchGuideMove(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("cakemove"), "01"), new UnityEngine.Vector3(0.1f, -0.1f, 0f),
                        WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "dish01"), new UnityEngine.Vector3(0.1f, -0.1f, 0f),
                        1);
    }

    /// <summary>
    /// Builds the guest's order as a stacked preview of cake, cream and seasoning sprites, and a
    /// Recipe whose keys follow the same format the drop handlers build. During the newbie guide
    /// every choice is forced to the first item.
    /// </summary>
    protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
    {
        string[] cakelist = { "cake001", "cake002", "cake003", "cake004" };
        string[] Creamlist = { "Cream001", "Cream002", "Cream003", "Cream004", "Cream005", "Cream006" };
        string[] seasonlist = { "seasoning_placed_001", "seasoning_placed_002", "seasoning_placed_003", "seasoning_placed_004", "seasoning_placed_005", "seasoning_placed_006" };

        recipe = new Recipe();
        content = new GameObject();
        UISprite sprite;
        // Random.Range with int bounds excludes the maximum, so 0..3 picks one of four cakes; the
        // later calls pick 0..5.
        int randCake = UnityEngine.Random.Range(0,4);
        if (IsNewbieGuiding())
        {
            randCake = 0;
        }
        sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P009Atlas, cakelist[randCake]);
        sprite.MakePixelPerfect();
        sprite.gameObject.transform.localPosition = new Vector3(0, 30, 0);
        // The key uses index+1 to match the dragged item's name. For example, randCake 2 shows
        // "cake003" and needs "cake003", which MoveCakeToDish adds when item "03" lands.
        recipe.Add("cake00"+(randCake+1).ToString(), 1);
        int randCream = UnityEngine.Random.Range(0,6);
        if (IsNewbieGuiding())
        {
            randCream = 0;
        }
        sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P009Atlas, Creamlist[randCream]);
        sprite.MakePixelPerfect();
        // Cream sits above the cake at y 70, the same height AddCreamToDish gives the first cream
        // on a dish that already holds a cake.
        sprite.gameObject.transform.localPosition = new Vector3(0, 70, 0);
        recipe.Add("Cream00" + (randCream + 1).ToString(), 1);

        int randseason = UnityEngine.Random.Range(0,6);
        if (IsNewbieGuiding())
        {
            randseason = 0;
        }
        sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P009Atlas, seasonlist[randseason]);
        sprite.MakePixelPerfect();
        sprite.gameObject.transform.localPosition = new Vector3(0, 80, 0);

        recipe.Add("seasoning_placed_00"+(randseason+1).ToString(), 1);

        // The preview is shown at half size.
        scale = 0.5f;
    }

    protected void InitAll()
    {
        // Points at the template dish only until CreateDishByTemplate replaces it with a clone.
        mDish = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "dish01").GetComponent<DragObject>();

        for (int i = 1; i <= 4; i++)
        {
            // Children are named "01" to "04", and MoveCakeToDish parses that name into CakeID.
            mCake.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("cakemove"), "0" + i).GetComponent<DragItem>());
            mCake[i - 1].OnMoving += MoveCakeToDish;
        }
        for (int i = 1; i <= 6; i++)
        {
            mBottle.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bottle"), "0" + i).GetComponent<DragItem>());
            cream.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Cream"), "0" + i));//添加奶油数组对象添加变形后的奶油
            // While a bottle is held, its second trigger point is switched off; it comes back when
            // the bottle returns.
            mBottle[i - 1].OnTouchBegin += OnTouchBottleBegin;
            mBottle[i - 1].OnGoBack += OnTouchBottleGoBack;
        }

        for (int i = 1; i <= 6; i++)
        {
            mSeasoning.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("seasoning_move"), "0" + i).GetComponent<DragItem>());
            // Seasonings start untouchable. MoveBottleToDish enables their colliders only after
            // cream has been poured.
            mSeasoning[i - 1].GetComponent<BoxCollider>().enabled=false;
        }
        for (int i = 4; i <= 6; i++)
        {
            // Only 04 to 06 are loaded, so season[0] is seasoning 4.
            season.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("seasoning_ok"), "0" + i));//真实的合成物
        }
        
        for (int i = 1; i <= 3; i++)
        {
            fruitSeason.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("seasoning"),"0"+i));//水果真实物
        }

    }

    protected bool OnTouchBottleBegin(DragObject obj)
    {
        DragItem dragitem = obj as DragItem;

        // Assumes each bottle has at least two trigger points.
        dragitem.TriggerPoints[1].SetActive(false);//关掉触发碰撞器

        return false;
    }

    protected bool OnTouchBottleGoBack(DragObject obj)
    {
        DragItem dragitem = obj as DragItem;
        dragitem.TriggerPoints[1].SetActive(true);

        return false;
    }

    /// <summary>
    /// Once the dish is Completed, dragging it first tries to serve it and stops on success.
    /// Otherwise the cakes are disabled while the dish is dragged, and once a cake is on it the
    /// drag can send the dish to the trash.
    /// </summary>
    protected bool OnDishMoving(DragObject obj, Vector2 delta)
    {
        if (mGameState == P009GameState.Completed && isCanMoveDish)
        {
            if (EatFood(obj, mRecipe))
            {
                return true;
            }
        }
        foreach (DragItem dragitem in mCake)
        {
            dragitem.enabled = false;
        }

        if (isCanTakeOut)
        {
            TakeoutTheTrash(obj);
        }
        return false;
    }

    /// <summary>
    /// Re-enables the cakes that OnDishMoving disabled while the dish was dragged.
    /// </summary>
    protected bool OnDishGoBack(DragObject obj)
    {
        foreach (DragItem dragitem in mCake)
        {
            dragitem.enabled = true;
        }

        return false;
    }

    /// <summary>
    /// A cake dropped within 100 of the dish is copied into the dish, and the original returns to
    /// its shelf. A later drop replaces the earlier cake until cream is poured, because
    /// MoveBottleToDish's callback removes this handler.
    /// </summary>
    protected bool MoveCakeToDish(DragObject obj, Vector2 delta)//蛋糕放进盘子
    {
        DragItem dragitem = obj as DragItem;
        //limit=100
        if (isCanMoveCake&&dragitem.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100))
        {
            // Drops the previous cake's key so only the latest cake counts. With cake 2 on the
            // dish, dropping "04" removes "cake002" and adds "cake004".
            mRecipe.Remove("cake00" + CakeID);
            CakeID = int.Parse(dragitem.name);
            preCake = currCake;
            // currCake still holds the cake being replaced, so it is queued for OnCakeGoBack to
            // destroy.
            allCake.Add(currCake);
            GameObject cake = CloneAndRestoreDragItem(dragitem);
            PutInDish(cake, 30);

            // The return handler is subscribed again on every drop that reaches the dish.
            obj.OnGoBack += OnCakeGoBack;

            currCake = cake;

            if (!mRecipe.Values.ContainsKey("cake00" + CakeID))
            {
                mRecipe.Add("cake00" + CakeID, 1);
            }

            // Bottle handlers are attached once per dish. The seasoning colliders are kept off
            // until cream is in.
            if (!isRegBottleAction)
            {
                for (int i = 1; i <= 6; i++)
                {
                    mBottle[i - 1].OnMoving += MoveBottleToDish;
                    mSeasoning[i - 1].GetComponent<BoxCollider>().enabled=false;
                }
            }

            LaunchGuideMove(mBottle[0].gameObject, new UnityEngine.Vector3(0.1f, -0.1f, 0f),
                            mDish.gameObject, new UnityEngine.Vector3(0.1f, 0.1f, 0f),
                            0.8f);
            isRegBottleAction = true;
            isCanTakeOut = true;//蛋糕的优先度大于奶油，所以当蛋糕放入盘子后，奶油才能拿出（需求）
        }

        return false;
    }

    /// <summary>
    /// Runs when a dropped cake's original returns to the shelf. It lowers the original below the
    /// depth-3 dish contents. If a cake was replaced, it fades that cake to near-transparent over
    /// 0.5 s and then destroys every queued replaced cake.
    /// </summary>
    protected bool OnCakeGoBack(DragObject obj)
    {
        DragItem dragitem = obj as DragItem;
        dragitem.GetComponent<UISprite>().depth = 1;//把蛋糕的层级调下来

        if (preCake == null)
        {
            return false;
        }
        if (preCake != null)
        {
            TweenParms param = new TweenParms();
            param.Prop("alpha", 0.01f);
            param.OnComplete(
                delegate()
                {
                    foreach (GameObject item in allCake)
                    {
                        if (item != null)
                        {
                            GameObject.Destroy(item);
                        }
                    }
                }
                );
            HOTween.To(preCake.GetComponent<UISprite>(), 0.5f, param);
        }

        return false;
    }

    /// <summary>
    /// A bottle dropped within 100 of the dish starts the pour. Dish, bottles and cakes stay frozen
    /// until the pour callback. The callback records the cream, removes the cake and bottle move
    /// handlers, and opens the seasoning stage. Returns true only on that drop.
    /// </summary>
    protected bool MoveBottleToDish(DragObject obj, Vector2 delta)//奶油放入盘子
    {
        DragItem dragitem = obj as DragItem;
        if (dragitem.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100))
        {
            dragitem.enabled = false;//奶油原材料失效
            dragitem.RemoveEventFocus();
            // Bottle names "01" to "06" give CreamID 1 to 6, which AddCreamToDish uses as
            // cream[CreamID-1].
            CreamID = int.Parse(dragitem.name);

            LaunchGuideWaiting();

            mDish.enabled = false;

            foreach (DragItem temp in mBottle)
            {
                temp.enabled = false;
            }
            foreach (DragItem temp in mCake)
            {
                temp.enabled = false;
            }
            isCanMoveCake = false;
            AddCreamToDish(dragitem.gameObject, 
                delegate()
                {
                    foreach (DragItem temp in mBottle)
                    {
                        temp.enabled = true;
                    }
                    foreach (DragItem temp in mCake)
                    {
                        temp.enabled = true;
                    }
                    dragitem.enabled = true;
                    dragitem.GoBack(true);

                    if (!mRecipe.Values.ContainsKey("Cream00" + CreamID))
                    {
                        mRecipe.Add("Cream00" + CreamID, 1);
                    }

                    LaunchGuideMove(mSeasoning[0].gameObject, new UnityEngine.Vector3(0.06f, -0.06f, 0f),
                                mDish.gameObject, new UnityEngine.Vector3(0.1f, 0.1f, 0f),
                                new UnityEngine.Vector3(0.01f, -0.01f, 0f),
                                0.4f);

                    mDish.enabled = true;
                    if (!isRegSeasoningAction)
                    {
                        for (int i = 1; i <= 6; i++)
                        {
                            mSeasoning[i - 1].OnMoving += MoveSeasonToDish;
                        }
                    }
                    // With these handlers removed, a dish takes one cream, and its cake can no
                    // longer be swapped.
                    for (int i = 1; i <= 4; i++)
                    {
                        mCake[i - 1].OnMoving -= MoveCakeToDish;
                    }
                    for (int i = 1; i <= 6; i++)
                    {
                        mBottle[i - 1].OnMoving -= MoveBottleToDish;
                    }
                    // Sets the third to sixth seasonings to "seasoning003" through "seasoning006";
                    // for example, i = 2 gives the third one "seasoning003".
                    for (int i = 2; i < 6; i++)
                    {
                        mSeasoning[i].GetComponent<UISprite>().spriteName = "seasoning00" + (i + 1).ToString();//调品变换，层次调换与添加调品后，spriteName名称不变，还有效，故可以这样做 声明主键不变
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        fruitSeason[i].GetComponent<UISprite>().spriteName = "seasoning00"+(i+1).ToString();
                    }
                    for (int i = 1; i <= 6; i++)
                    {
                        // Seasonings become touchable only here, after the cream animation ends.
                        mSeasoning[i - 1].GetComponent<BoxCollider>().enabled = true;
                    }
                    isRegSeasoningAction = false;
                }
            );

            return true;
        }

        return false;
    }

    /// <summary>
    /// Fruit (ids 1 to 3) is copied into the dish at y 75 and can be swapped for another fruit. Ids
    /// 4 to 6 run the sprinkle animation and remove all seasoning handlers. Either path marks the
    /// dish Completed once the key is recorded. The radius 150 is wider than the 100 used for cakes
    /// and bottles.
    /// </summary>
    protected bool MoveSeasonToDish(DragObject obj, Vector2 delta)//调辅料放进去，没有受奶油影响，器皿的层级问题，所以不需要改spritename
    {
        DragItem dragitem = obj as DragItem;
        if (dragitem.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 150))
        {
            // Replaces the previous seasoning key. Fruit 1 followed by fruit 3 leaves only
            // "seasoning_placed_003".
            mRecipe.Remove("seasoning_placed_00" + SeasonID.ToString());
            SeasonID = int.Parse(dragitem.name);
            if (SeasonID <= 3)
            {
                preSeason = currSeason;
                GameObject fruit = CloneAndRestoreDragItem(dragitem);
                PutInDish(fruit, 75);

                dragitem.OnGoBack += OnFruitGoBack;

                currSeason = fruit;

                // After a fruit, seasonings 4 to 6 stop responding, so only another fruit can
                // replace it.
                for (int i = 4; i <= 6; i++)
                {
                    mSeasoning[i - 1].OnMoving -= MoveSeasonToDish;
                }

                if (!mRecipe.Values.ContainsKey("seasoning_placed_00" + SeasonID.ToString()))
                {
                    mRecipe.Add("seasoning_placed_00" + SeasonID.ToString(), 1);
                }
                SetGameState(P009GameState.Completed);
                // The serve hint targets the mouth of the guest returned by QueryReadyGuest, and
                // it runs only while a guide exists.
                if (mGuide != null)
                {
                    LaunchGuideMove(mDish.gameObject, new UnityEngine.Vector3(0.1f,0,0f),
                        QueryReadyGuest().MouthLocation, new UnityEngine.Vector3(0.1f, -0.1f, 0f),//动态判断客人的方向，需求
                        new UnityEngine.Vector3(0,0.1f, 0f)
                        );
                }
            }
            else if(SeasonID>3)
            {
                // The item stays disabled until the sprinkle callback sends it back to the shelf.
                dragitem.enabled = false;//原材料无效
                dragitem.RemoveEventFocus();
                for (int i = 1; i <= 6; i++)
                {
                    mSeasoning[i - 1].OnMoving -= MoveSeasonToDish;
                }

                // The dish and cakes stay frozen during the sprinkle so the dish cannot be served
                // or trashed mid-animation.
                mDish.enabled = false;

                foreach (DragItem temp in mCake)
                {
                    temp.enabled = false;
                }

                AddSeasonToDish(dragitem.gameObject, 
                    delegate()
                    {
                        dragitem.enabled = true;
                        dragitem.GoBack(true);
                        if (!mRecipe.Values.ContainsKey("seasoning_placed_00" + SeasonID.ToString()))
                        {
                            mRecipe.Add("seasoning_placed_00" + SeasonID.ToString(), 1);
                        }
                        SetGameState(P009GameState.Completed);
                        mDish.enabled = true;

                        foreach (DragItem temp in mCake)
                        {
                            temp.enabled = true;
                        }
                    }
                );

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// When a fruit original returns, fades the fruit it replaced to transparent over 0.5 s and
    /// destroys it. Nothing happens after a non-fruit seasoning or for the first fruit, whose
    /// preSeason is null.
    /// </summary>
    protected bool OnFruitGoBack(DragObject obj)
    {

        if (SeasonID > 3 || preSeason == null)
        {
            return false;
        }
        if (preSeason != null)
        {
            TweenParms param = new TweenParms();
            param.Prop("alpha", 0);
            param.OnComplete(
                delegate()
                {
                        GameObject.Destroy(preSeason);
                }
                );
            HOTween.To(preSeason.GetComponent<UISprite>(), 0.5f, param);
        }

        return false;
    }

    /// <summary>
    /// Tilts the bottle over the dish container for 1 s with an overshooting ease. It then clones
    /// the cream template, grows it from 0.08 to full scale in 0.2 s and fades it in over 0.8 s.
    /// oncompleted runs at the end of the fade, so only when the clone has a UISprite.
    /// </summary>
    protected void AddCreamToDish(GameObject bottle, TweenDelegate.TweenCallback oncompleted)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");

        TweenParms param = new TweenParms();

        param.Prop("position", container.transform.position + new Vector3(0.15f, 0.45f, 0));
        param.Prop("localRotation", new Vector3(0, 0, 130));
        param.Ease(EaseType.EaseInOutBack);
        param.OnComplete(delegate()
        {
            GameObject creamsprite = (GameObject)GameObject.Instantiate(cream[CreamID - 1]);//直接添加变形后的奶油对象
            creamsprite.transform.parent = container.transform;
            // Height follows the container's child count, including this cream. With a cake
            // already there, childCount is 2, giving y = 1*20+50 = 70.
            creamsprite.transform.localPosition = new Vector3(0, ((container.transform.childCount - 1) * 20) + 50, 0);
            creamsprite.transform.localScale = UnityEngine.Vector3.one * 0.08f;
            creamsprite.transform.localRotation = Quaternion.identity;
            creamsprite.SetActive(true);

            UISprite sprite = creamsprite.GetComponent<UISprite>();
            if (sprite != null)
            {
                Common.PlaySoundEffect("P001:003");
                sprite.depth = 3;
                sprite.alpha = 0;

                param = new TweenParms();
                param.Prop("localScale", UnityEngine.Vector3.one);
                HOTween.To(sprite.transform, 0.2f, param);

                param = new TweenParms();
                param.Prop("alpha", 1);
                param.OnComplete(oncompleted);
                HOTween.To(sprite, 0.8f, param);
            }

        });

        HOTween.To(bottle.transform, 1, param);

    }
    
    /// <summary>
    /// Tilts the seasoning over the container in 0.6 s. On arrival it spawns a particle effect and
    /// shakes the item five times. It then fades in the finished seasoning over 1.5 s and calls
    /// oncompleted when the fade ends.
    /// </summary>
    protected void AddSeasonToDish(GameObject bottle, TweenDelegate.TweenCallback oncompleted)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");

        TweenParms param = new TweenParms();

        param.Prop("position", container.transform.position + new Vector3(-0.1f, 0.6f, 0));
        param.Prop("localRotation", new Vector3(0, 0, -20));
        param.Ease(EaseType.EaseInOutBack);
        param.OnComplete(delegate()
        {
            // Seasonings 4, 5 and 6 use effects 4, 1 and 5 respectively; any other id spawns no
            // effect.
            switch (SeasonID)
            {
                case 4:
                    int effectIndex = 4;
                    ParticleControl particle = ParticleControl.Generate(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("seasoning"), "Pos"),//粒子特效的生成
                                                          new Vector3(0, 52, -10), "seasoning_placed_00" + effectIndex.ToString());
                    particle.EmitTime = 1.35f;
                    particle.DestoryDelay = 0.2f;
                    // The same render queue goes on the effect and on each direct child, so nested
                    // effects draw in the same order.
                    particle.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3011;
                    if (particle.gameObject.transform.childCount > 0)//判断粒子特效里面有没有嵌套的特效，如果有的话，一并管理
                    {
                        for (int j = 0; j < particle.gameObject.transform.childCount; j++)
                        {
                            particle.gameObject.transform.GetChild(j).gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3011;
                        }
                    }
                    break;
                case 5:
                    effectIndex = 1;
                    particle = ParticleControl.Generate(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("seasoning"), "Pos"),//粒子特效
                                                          new Vector3(0, 52, -10), "seasoning_placed_00" + effectIndex.ToString());
                    particle.EmitTime = 1.35f;
                    particle.DestoryDelay = 0.2f;
                    particle.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3011;
                    if (particle.gameObject.transform.childCount > 0)//判断粒子特效里面有没有嵌套的特效，如果有的话，一并管理
                    {
                        for (int j = 0; j < particle.gameObject.transform.childCount; j++)
                        {
                            particle.gameObject.transform.GetChild(j).gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3011;
                        }
                    }
                    break;
                case 6:
                    effectIndex = 5;
                    particle = ParticleControl.Generate(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("seasoning"), "Pos"),//粒子特效
                                                          new Vector3(0, 52, -10), "seasoning_placed_00" + effectIndex.ToString());
                    particle.EmitTime = 1.35f;
                    particle.DestoryDelay = 0.2f;
                    particle.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3011;
                    if (particle.gameObject.transform.childCount > 0)//判断粒子特效里面有没有嵌套的特效，如果有的话，一并管理
                    {
                        for (int j = 0; j < particle.gameObject.transform.childCount; j++)
                        {
                            particle.gameObject.transform.GetChild(j).gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3011;
                        }
                    }
                    break;
            }
            //调辅料动画和粒子特效
            Sequence seq = new Sequence();
            // Each loop moves the item down 0.1 in 0.1 s and back in 0.15 s, so five loops take
            // 1.25 s. The end points are taken from the position when the tilt finishes.
            seq.Append(HOTween.To(bottle.transform, 0.1f,
                                        new TweenParms().Prop("position", bottle.transform.position - new Vector3(0f, 0.1f, 0f))));
            seq.Append(HOTween.To(bottle.transform, 0.15f,
                                        new TweenParms().Prop("position", bottle.transform.position)));
            seq.loops = 5;
            seq.PlayForward();

            // SeasonID 4 maps to index 0, the first template loaded from seasoning_ok.
            GameObject newseason = (GameObject)GameObject.Instantiate(season[SeasonID - 4]);//调辅料真实物的生成
            newseason.transform.parent = container.transform;
            newseason.transform.localPosition = new Vector3(0, 90, 0);
            newseason.transform.localScale = UnityEngine.Vector3.one;
            newseason.transform.localRotation = Quaternion.identity;
            newseason.SetActive(true);

            UISprite sprite = newseason.GetComponent<UISprite>();
            if (sprite != null)
            {
                // Skips the sound if it is already playing, so repeated sprinkles do not stack it.
                if(!Common.IsPlaySoundEffect("P009:006"))
                {
                    Common.PlaySoundEffect("P009:006");
                }

                sprite.alpha = 0;
                sprite.depth = 3;

                param = new TweenParms();
                param.Prop("alpha", 1);
                param.OnComplete(oncompleted);
                HOTween.To(sprite, 1.5f, param);
            }

        }
        );

        HOTween.To(bottle.transform, 0.6f, param);
    }

    /// <summary>
    /// Leaves a copy where the item was dropped and snaps the original back at once. The copy loses
    /// its drag and collider components, so it cannot be dragged, and starts at alpha 0.1 until
    /// PutInDish raises it. The original's running tweens are killed so its alpha can be reset.
    /// </summary>
    protected GameObject CloneAndRestoreDragItem(DragItem obj)
    {
        GameObject go = (GameObject)GameObject.Instantiate(obj.gameObject);
        go.transform.parent = obj.transform.parent;
        go.transform.localScale = obj.transform.localScale;
        go.transform.localRotation = obj.transform.localRotation;
        go.transform.localPosition = obj.transform.localPosition;
        GameObject.Destroy(go.GetComponent<DragObject>());
        GameObject.Destroy(go.GetComponent<Collider>());


        obj.GoBack(0, 0, true);
        UISprite sprite = go.GetComponent<UISprite>();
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

        return go;
    }

    /// <summary>
    /// Reparents the object into the dish container and slides it to (0, pos, 0) at full scale in
    /// 0.2 s, playing the put sound at the end. Depth 3 and full alpha are set at once, above
    /// originals that OnCakeGoBack moves to depth 1.
    /// </summary>
    protected void PutInDish(GameObject go, float pos)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
        go.transform.parent = container.transform;
        TweenParms param = new TweenParms();
            param.Prop("localPosition", new Vector3(0, pos, 0));
            param.Prop("localScale", UnityEngine.Vector3.one);
            param.OnComplete(delegate()
            {
                Common.PlaySoundEffect("general:put");
            });
            HOTween.To(go.transform, 0.2f, param);

        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.depth = 3;
            sprite.alpha = 1;
        }
    }

    /// <summary>
    /// Clones the dish template, subscribes the serve, trash and return handlers to the clone, and
    /// grows it from 0.1 to the template's scale in 0.3 s. The dish and cake drops are enabled only
    /// when that growth ends.
    /// </summary>
    protected void CreateDishByTemplate()
    {
        GameObject dishTemplate = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "dish01");

        mDish = ((GameObject)GameObject.Instantiate(dishTemplate)).GetComponent<DragObject>();
        mDish.OnMoving += OnDishMoving;
        mDish.OnGoBack += OnDishGoBack;
        mDish.transform.parent = dishTemplate.transform.parent;
        mDish.transform.localScale = Vector3.one * 0.1f;
        mDish.transform.localRotation = dishTemplate.transform.localRotation;
        mDish.transform.localPosition = dishTemplate.transform.localPosition;
        mDish.gameObject.SetActive(true);
        mDish.enabled = false;

        TweenParms param = new TweenParms();
        param.Prop("localScale", dishTemplate.transform.localScale);
        param.OnComplete(delegate()
        {
            mDish.enabled = true;
            isCanMoveCake = true;
        });
        param.Ease(EaseType.EaseOutBack);
        HOTween.To(mDish.transform, 0.3f, param);

        foreach (DragItem temp in mCake)
        {
            temp.enabled = true;
        }
    }

    /// <summary>
    /// Start clears the recipe and returns handlers to the cake stage. It removes the bottle,
    /// seasoning and return handlers, disables the seasoning colliders and resets the stage flags.
    /// Completed only records the state.
    /// </summary>
    private void SetGameState(P009GameState state)
    {
        switch (state)
        {
            case P009GameState.Start:
                mRecipe.Clear();

                for (int i = 1; i <= 6; i++)
                {
                    mBottle[i - 1].OnMoving -= MoveBottleToDish;
                    mSeasoning[i - 1].OnMoving -= MoveSeasonToDish;
                    mSeasoning[i - 1].OnGoBack-= OnFruitGoBack;
                    mSeasoning[i - 1].GetComponent<BoxCollider>().enabled = false;
                }
                for (int i = 1; i <= 4; i++)
                {
                    mCake[i - 1].OnGoBack -= OnCakeGoBack;
                }
                for (int i = 1; i <= 4; i++)
                {
                    // Removing before adding leaves exactly one handler whether or not the cream
                    // stage had already removed it.
                    mCake[i - 1].OnMoving -= MoveCakeToDish;
                    mCake[i - 1].OnMoving += MoveCakeToDish;
                }
                isRegBottleAction = false;
                isRegSeasoningAction = false;
                isCanTakeOut = false;
                break;
            case P009GameState.Completed:
                break;
        }
        mGameState = state;
    }
}
