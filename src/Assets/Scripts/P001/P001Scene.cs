/*
 * Runs one sandwich-making station: the player drags a bottom bread onto a dish, then up to two
 * foods and at most one sauce, then a top bread, and finally drags the finished dish away to serve
 * it. A single state value decides which drag handlers accept a drop, and SetState also shows or
 * hides the food mask and rebinds the bread handlers. Each accepted item is cloned into the dish's
 * "container" child and stacked 20 units apart, while the original returns to its shelf. Serve and
 * trash notifications move the state to Start and then Forbid, and when they end they return to
 * Start and grow a fresh dish from the template.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// P001款式： 粗粮面包
/// </summary>
public class P001Scene : PBase
{
    //图集资源
    public UIAtlas P001UIAtlas;

    //状态值
    public enum P001GameState
    {
        Start,           //开始完成等待下一个
        Putbread,        //底面包放在盘子  等待其他材料
        Completed,       //放上面包 完成
        /// <summary>
        /// SetState has no case for Forbid, so only the stored state changes and the mask and bread
        /// handlers keep the layout of the previous state. The food, sauce and bread handlers
        /// reject drops while it holds.
        /// </summary>
        Forbid,          //禁止操作
    }

    //配方
    protected Recipe mRecipe;

    /// <summary>
    /// Read by every drag handler and written only through SetState.
    /// </summary>
    protected P001GameState mGameState;

    /// <summary>
    /// Active in Start and Completed, and hidden only in Putbread, which is the one state where
    /// foods are accepted.
    /// </summary>
    protected GameObject mFoodsMask;

    /// <summary>
    /// Replaced each time a new dish is created from the template, and the moving handler is
    /// attached again to each new instance.
    /// </summary>
    protected DragItem mDish;        //盘子
    protected List<DragItem> mBreads;
    protected List<DragItem> mFoods; //8种食物

    #region 初始化
    /// <summary>
    /// Order matters: mRecipe must exist before SetState(Start) clears it, and the breads and
    /// mFoodsMask must be found before SetState uses them.
    /// </summary>
    protected override void InitGame()
    {
        base.InitGame();
   
        mRecipe = new Recipe();
    
        //生成盘子
        CreateDishByTemplate();

        //初始化4个酱料瓶，并添加事件
        InitSauceBottle();

        //初始化2个面包
        InitBreads();

        //初始化8个食物
        InitFood();

        //初始化状态
        SetState(P001GameState.Start);
    }
    #endregion

    #region 重载
    //获取页码
    protected override PageNumber GetPageNum()
    {
        return PageNumber.P001;
    }

    protected override void OnNotifyTakeoutTheTrashBegin()
    {
        base.OnNotifyTakeoutTheTrashBegin();

        //关闭操作 等待动画完成
        SetState(P001GameState.Start);
        // Start first clears the recipe and resets the mask and breads to the bottom-bread layout.
        // Forbid then blocks input without changing that layout.
        SetState(P001GameState.Forbid);
    }

    protected override void OnNotifyTakeoutTheTrashEnd()
    {
        base.OnNotifyTakeoutTheTrashEnd();

        //开启操作功能
        SetState(P001GameState.Start);

        //创建新的
        CreateDishByTemplate();
    }

    /// <summary>
    /// Guide step one shows bread1 being dragged to the dish.
    /// </summary>
    protected override void OnNotifyGuideStart()
    {
        base.OnNotifyGuideStart();

        //面包 送到盘子的模特位置
        LaunchGuideMove(GameObject.Find("bread1"), new Vector3(0.05f, -0.1f, 0f),
                        WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "dishTemplate"), new Vector3(0.08f, -0.08f, 0f), new Vector3(0f, -0.02f, 0f),
                        0.8f,false);
    }

    /// <summary>
    /// Builds the order a guest asks for, plus a stacked sprite preview of it. The recipe always
    /// starts with bread001 and ends with bread002.
    /// </summary>
    protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
    {
        List<string> sprite_names = new List<string>();
        List<string> items = new List<string>();
        recipe = new Recipe();
        items.Add("food001");
        items.Add("food002");
        items.Add("food003");
        items.Add("food004");
        items.Add("food005");
        items.Add("food006");
        items.Add("food007");
        items.Add("food008");
        items.Add("sauce001");
        items.Add("sauce002");
        items.Add("sauce003");
        items.Add("sauce004");
        // The two "none" entries let a draw add nothing, so orders can be smaller.
        items.Add("none");
        items.Add("none");

        recipe.Add("bread001", 1);
        sprite_names.Add("bread001");

        if (IsNewbieGuiding())
        {
            //新手教学,显示配方食物
            sprite_names.Add("food002");
            recipe.Add("food002", 1);
        }
        else
        {
            //从8个食物里随机获取最多2个食材
            //从4个佐料里随机获取1个佐料
            for (int i = 0; i < 3; i++)
            {
                int n = UnityEngine.Random.Range(0, items.Count);
                string key = items[n];
                items.RemoveAt(n);

                if (key == "none") continue;

                if (key.StartsWith("food"))
                {
                    if (recipe.QueryTypeQuantity("food") < 2)
                    {
                        sprite_names.Add(key);
                        recipe.Add(key, 1);
                    }
                }
                else if (key.StartsWith("sauce"))
                {
                    if (recipe.QueryTypeQuantity("sauce") < 1)
                    {
                        sprite_names.Add(key);
                        recipe.Add(key, 1);
                    }
                }
            }
        }

        sprite_names.Add("bread002");
        recipe.Add("bread002", 1);

        content = new GameObject();
        // Each name becomes a sprite at y = i*20 with depth i+1, so later layers draw on top. This
        // matches the spacing that PutInDish uses on the real dish.
        for (int i = 0; i < sprite_names.Count; i++)
        {
            UISprite sprite = NGUITools.AddSprite(content, P001UIAtlas, sprite_names[i]);
            sprite.MakePixelPerfect();

            sprite.gameObject.transform.localPosition = new Vector3(0f, i * 20f, 0f);
            sprite.depth = i + 1;
        }

        scale = 0.6f;
    }

    protected override void OnNotifyEatFoodBegin(bool issucceed, Guest guest)
    {
        base.OnNotifyEatFoodBegin(issucceed, guest);

        //吃完食物
        SetState(P001GameState.Start);

        // Same Start-then-Forbid sequence as the trash case, which blocks input while the eating
        // plays.
        SetState(P001GameState.Forbid);
    }

    protected override void OnNotifyEatFoodEnd(bool issucceed, Guest guest)
    {
        base.OnNotifyEatFoodEnd(issucceed, guest);
        SetState(P001GameState.Start);

        //创建新的
        CreateDishByTemplate();
    }
    #endregion

    /// <summary>
    /// 盘子移动了
    /// </summary>
    protected bool OnDishMoving(DragObject obj, Vector2 delta)
    {
        // A Completed dish is served when EatFood returns true. Otherwise any non-empty or blocked
        // dish is trashed when dragged, including a Completed one that EatFood refused, while an
        // empty dish in Start is left alone.
        if (mGameState == P001GameState.Completed && EatFood(obj ,mRecipe))
        {
            return true;
        }
        else if (mGameState != P001GameState.Start)
        {
            //废弃,拿走垃圾功能
            TakeoutTheTrash(obj);
        }
        return false;
    }

    #region 选择佐料
    //拖动佐料
    protected bool OnSauceBottleMoving(DragObject obj, Vector2 delta)
    {
        DragItem item = obj as DragItem;
        // Needs the bottom bread in place, no sauce yet, and the bottle's trigger points within
        // 120 screen units of the dish.
        if (mGameState == P001GameState.Putbread && mRecipe.QueryTypeQuantity("sauce") == 0 && item.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 120f))
        {
            //禁用状态
            SetState(P001GameState.Forbid);

            //禁用
            mDish.enabled = false;
            item.enabled = false;

            item.RemoveEventFocus();

            //配方
            mRecipe.Add(obj.gameObject.name, 1);

            //执行倾倒
            AddSauceToDish(item.gameObject, delegate()
            {
                //启用
                mDish.enabled = true;
                item.enabled = true;

                //退回
                item.GoBack(true);

                //状态
                SetState(P001GameState.Putbread);
            });

            return true;
        }
        return false;
    }
    #endregion

    #region 选择面包
    //拖动下面面包
    protected bool OnBottomBreadMoving(DragObject obj, Vector2 delta)
    {
        DragItem bread = obj as DragItem;
        // Accepted only in Start, within 100 screen units of the dish.
        if (mGameState == P001GameState.Start && bread.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100f))
        {
            //板上面包面复制
            GameObject abread = CloneAndRestoreDragItem(bread);

            PutInDish(abread);

            mRecipe.Add("bread001", 1);

            // Unmasks the foods and switches both breads to the top-bread handler.
            SetState(P001GameState.Putbread);

            //新手教学
            LaunchGuideMove(GameObject.Find("deskFood002"), new Vector3(0.07f, -0.06f, 0f),
                           WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "dishTemplate"), new Vector3(0.07f, -0.02f, 0f), new Vector3(0f, 0.01f, 0f), 0.7f, false);

            return true;
        }
        return false;
    }

    //拖动上面面包
    protected bool OnTopBreadMoving(DragObject obj, Vector2 delta)
    {
        DragItem bread = obj as DragItem;
        // Accepted only after the bottom bread is placed, which includes after a sauce or foods.
        if (mGameState == P001GameState.Putbread && bread.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100f))
        {
            //板上面包面复制
            GameObject abread = CloneAndRestoreDragItem(bread);
            
            PutInDish(abread);

            mRecipe.Add("bread002", 1);

            // Completed masks the foods again and rebinds the bottom-bread handler, which requires
            // Start, so no further bread is accepted.
            SetState(P001GameState.Completed);

            //新手教学
            if (mGuide != null)
            {
                // Guide step three leads from the dish to the waiting guest's mouth.
                LaunchGuideMove(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "dishTemplate"), new Vector3(0.05f, -0.03f, 0f),
                    QueryReadyGuest().MouthLocation, new Vector3(0.08f, -0.08f, 0f), new Vector3(0f, 0.07f, 0f), 0.8f, false);
            }

            return true;
        }
        return false;
    }
    #endregion

    #region 选择食物
    //拖动食物
    protected bool OnFoodMoving( DragObject obj, Vector2 delta)
    {
        DragItem food = obj as DragItem;
        // Radius 80, and a third food is refused because the recipe already holds two.
        if (mGameState == P001GameState.Putbread && food.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 80f) && mRecipe.QueryTypeQuantity("food") < 2)
        {
            //食材添加并复制
            GameObject afood = CloneAndRestoreDragItem(food);

            PutInDish(afood);

            // The food object name (food001 to food008) is the recipe key.
            mRecipe.Add(obj.gameObject.name, 1);

            //新手教学
            LaunchGuideMove(GameObject.Find("bread1"), new Vector3(0.05f, -0.1f, 0f),
                WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "dishTemplate"), new Vector3(0.08f, -0.05f, 0f), new Vector3(0f, -0.02f, 0f), 0.8f, false);

            return true;
        }
        return false;
    }
    #endregion


    protected void SetState(P001GameState state)
    {
        switch (state)
        {
            case P001GameState.Start:
                // Any return to Start discards the ingredients gathered so far.
                mRecipe.Clear();

                mFoodsMask.SetActive(true);

                SetBreadState(false);
                break;
            case P001GameState.Putbread:
                mFoodsMask.SetActive(false);

                SetBreadState(true);
                break;
            case P001GameState.Completed:
                mFoodsMask.SetActive(true);

                SetBreadState(false);
                break;
        }
        mGameState = state;
    }

    #region 初始化
    //初始化佐料瓶子
    protected void InitSauceBottle()
    {
        DragItem sauce;
        // Finds sauce001 to sauce004, and all of them share one handler that tells the bottles
        // apart by object name.
        for (int i = 1; i <= 4; i++)
        {
            sauce = GameObject.Find("sauce00" + i).GetComponent<DragItem>();
            sauce.OnMoving += OnSauceBottleMoving;
            sauce.TouchBeginSoundID = "P001:002";
        }
    }

    /// <summary>
    /// 初始化面包
    /// </summary>
    protected void InitBreads()
    {
        mBreads = new List<DragItem>();

        // Finds bread1 and bread2. Their moving handlers are attached later by SetBreadState, not
        // here.
        for (int i = 1; i <= 2; i++)
        {
            mBreads.Add(GameObject.Find("bread" + i).GetComponent<DragItem>());
            mBreads[mBreads.Count - 1].TouchBeginSoundID = "P001:001";
        }
    }

    /// <summary>
    /// 初始化食材
    /// </summary>
    protected void InitFood()
    {
        // Must be assigned before the first SetState call, which toggles it.
        mFoodsMask = GameObject.Find("deskFood_gray");

        mFoods = new List<DragItem>();
        for (int i = 1; i <= 8; i++)
        {
            mFoods.Add(GameObject.Find("food00" + i).GetComponent<DragItem>());
            // i starts at 1 for the object names, so i-1 is the list index.
            mFoods[i - 1].OnMoving += OnFoodMoving;
            mFoods[i - 1].TouchBeginSoundID = "P001:001";
        }
    }
    #endregion


    #region 盘子生成
    protected void CreateDishByTemplate()
    {
        GameObject p = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "dishTemplate");

        // The template is cloned each time, so a fresh dish exists after every serve or trash.
        mDish = (GameObject.Instantiate(p) as GameObject).GetComponent<DragItem>();
        mDish.OnMoving += OnDishMoving;
        mDish.TouchBeginSoundID = "P001:004";

        mDish.transform.parent = p.transform.parent;
        // Starts at 0.1 scale and grows to the template's scale over 0.3s with an overshoot ease.
        // It stays disabled until the tween completes so it cannot be dragged mid-grow.
        mDish.transform.localScale = Vector3.one * 0.1f;
        mDish.transform.localRotation = p.transform.localRotation;
        mDish.transform.localPosition = p.transform.localPosition;

        mDish.gameObject.SetActive(true); //必须在transform设置之后
        mDish.enabled = false;

        TweenParms parms = new TweenParms();
        parms.Prop("localScale", p.transform.localScale);
        parms.OnComplete(delegate()
        {
            mDish.enabled = true;
        }
        );
        parms.Ease(EaseType.EaseOutBack);
        HOTween.To(mDish.transform, 0.3f, parms);
    }

    /// <summary>
    /// istop picks the sprite shown while dragging and after going back. CloneAndRestoreDragItem
    /// applies the 0.01 go-back alpha to the returned original.
    /// </summary>
    protected void SetBreadState(bool istop)
    {
        for (int i = 0; i < mBreads.Count; i++)
        {
            mBreads[i].TouchSpriteAlpha = 1f;
            mBreads[i].TouchSpriteName = istop ? "bread002" : "bread001";

            mBreads[i].GobackSpriteName = istop ? "bread002" : "bread001";
            mBreads[i].GobackSpriteAlpha = 0.01f;

            // Both handlers are removed before one is added, so repeated calls never stack
            // subscriptions, and each bread keeps exactly one bread handler.
            mBreads[i].OnMoving -= OnBottomBreadMoving;
            mBreads[i].OnMoving -= OnTopBreadMoving;

            if (istop) mBreads[i].OnMoving += OnTopBreadMoving;
            else mBreads[i].OnMoving += OnBottomBreadMoving;
        }
    }

    /// <summary>
    /// 复制DragItem
    /// </summary>
    protected GameObject CloneAndRestoreDragItem(DragItem obj)
    {
        //板上面包面覆盖
        GameObject newgo = GameObject.Instantiate(obj.gameObject) as GameObject;
        // The copied transform makes the clone appear exactly where the item was dropped.
        newgo.transform.parent = obj.transform.parent;
        newgo.transform.localScale = obj.transform.localScale;
        newgo.transform.localRotation = obj.transform.localRotation;
        newgo.transform.localPosition = obj.transform.localPosition;

        // Without the drag component and collider, the clone on the dish cannot be touched or
        // dragged.
        GameObject.Destroy(newgo.GetComponent<DragObject>());
        GameObject.Destroy(newgo.GetComponent<Collider>());

        //原面包复原
        obj.GoBack(0f, 0f, true);
        UISprite sprite = newgo.GetComponent<UISprite>();
        if (sprite != null)
        {
            // The clone keeps the touch alpha (1 for breads), while the original takes its go-back
            // alpha.
            sprite.alpha = obj.TouchSpriteAlpha;
        }
        sprite = obj.GetComponent<UISprite>();
        if (sprite != null)
        {
            // Stops any running tween on the original's sprite so it cannot overwrite the alpha
            // set next.
            HOTween.Kill(sprite);
            sprite.alpha = obj.GobackSpriteAlpha;
        }

        return newgo;
    }
    #endregion

    #region 放在盘子里和加酱料逻辑
    /// <summary>
    /// 放在盘子里
    /// </summary>
    protected void PutInDish(GameObject go)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
        go.transform.parent = container.transform;

        TweenParms outer_parms = new TweenParms();
        // childCount already includes the new item, so the first layer lands at y 0, the second at
        // 20 and the third at 40, scaling up to 1 over 0.2s.
        outer_parms.Prop("localPosition", new Vector3(0f, (container.transform.childCount - 1) * 20f, 0f));
        outer_parms.Prop("localScale", Vector3.one);
        HOTween.To(go.transform, 0.2f, outer_parms);

        //播放
        Common.PlaySoundEffect("general:put");
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null)
        {
            // Dish depth plus child count keeps each new layer above earlier ones.
            sprite.depth = mDish.GetComponent<UISprite>().depth + container.transform.childCount;
        }
    }

    /// <summary>
    /// 加酱料
    /// </summary>
    protected void AddSauceToDish(GameObject bottle, TweenDelegate.TweenCallback oncompleted)
    {
        GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
        TweenParms parms = new TweenParms();
        // Moves the bottle to 0.05 and 0.3 world units above the top layer and tips it 160
        // degrees. The container is never empty here, because a sauce is only accepted after the
        // bottom bread is placed.
        parms.Prop("position", container.transform.GetChild(container.transform.childCount - 1).position + new Vector3(0.05f, 0.3f, 0f));
        parms.Prop("localRotation", new Vector3(0f, 0f, 160f));
        parms.Ease(EaseType.EaseInOutBack);
        parms.OnComplete(delegate()
        {
            // A sauce layer is cloned from sauceTemplate and stacked like other layers. Its sprite
            // name is the bottle's name, so each bottle maps to a matching sauce sprite.
            GameObject sauce = GameObject.Instantiate(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "sauceTemplate")) as GameObject;
            sauce.transform.parent = container.transform;
            sauce.transform.localPosition = new Vector3(0f, (container.transform.childCount - 1) * 20f, 0f);
            sauce.transform.localScale = Vector3.one * 0.1f;
            sauce.transform.localRotation = Quaternion.identity;
            sauce.SetActive(true);

            UISprite sprite = sauce.GetComponent<UISprite>();
            if (sprite != null)
            {
                Common.PlaySoundEffect("P001:003");     //红酒倒入高脚杯的声音

                sprite.spriteName = bottle.name;
                sprite.depth = mDish.GetComponent<UISprite>().depth + container.transform.childCount;
                sprite.alpha = 0f; //看起来更为真实
                
                parms = new TweenParms();
                parms.Prop("localScale", Vector3.one);
                // Scale runs 0.1 to 1 over 0.6s, alpha runs 0 to 1 over 0.8s, and the callback
                // rides the longer alpha tween so it fires after both finish.
                HOTween.To(sprite.transform, 0.6f, parms);

                parms = new TweenParms();
                parms.Prop("alpha", 1f);
                parms.OnComplete(oncompleted);

                HOTween.To(sprite, 0.8f, parms);
            }
        }
        );

        // This uses the bottle parms built above, since parms is only reassigned later inside the
        // completion closure, and the sauce layer appears only after the 1.2s bottle move ends.
        HOTween.To(bottle.transform, 1.2f, parms);
    }
    #endregion
}
