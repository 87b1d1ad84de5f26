/*
 * Runs the ice-cream stand level on top of PBase. InitGame wires drag handlers onto three empty
 * cones, six cream scoops and four toppings, all found by name, and records two cone slots.
 * Dropping an empty cone on a free slot creates a P006Cone there. Scoop and topping drops take the
 * slot's first child as its cone, call PutSnowBall or PutSeasoning, and play a pour animation that
 * keeps the cone and the tool disabled until it ends. Filled cones being dragged go to
 * TakeoutTheTrash and EatFood, and OnNotifyShowRecipe draws random orders and builds their
 * pictures with P006Cone.GenerateTips.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class P006Scene : PBase
{

    /// <summary>
    /// Atlas for order pictures, passed to GenerateTips. As a public field, Unity serializes it on
    /// the component.
    /// </summary>
    public UIAtlas P006Atlas;

    #region 私有变量
    /// <summary>
    /// The cone slot objects. A slot is free when it has no children, and its first child is taken
    /// as its cone.
    /// </summary>
    protected List<GameObject> mConePositionList;
    #endregion // 私有变量
    #region 成员初始化

    protected override void SuperAwake()
    {
        base.SuperAwake();
    }

    protected override void SuperStart()
    {
        base.SuperStart();
    }
    #endregion // 成员初始化
    #region 受保护的方法
    /// <summary>
    /// Each Init method looks objects up with GameObject.Find and uses the result without a null
    /// check, so every named object must exist in the scene. InitConePosition must run before any
    /// drop handler fires, since all of them walk mConePositionList.
    /// </summary>
    protected override void InitGame()
    {
        base.InitGame();
        InitEmptyCones();
        InitConePosition();
        InitSpoon();
        InitSeasoning();
    }

    /// <summary>
    /// 在调味品拖拽结束被抬起触发.
    /// </summary>
    /// <returns>
    /// 处理了返回ture,否则返回false
    /// </returns>
    /// <description>
    /// 1. 判断调味品所在位置是否有冰激凌锥体
    /// 2. 如果有的的话,判断是否是空着的,如果是空着的话表示可以放置
    /// </description>
    /// <param name='obj'>
    /// Object.
    /// </param>
    protected bool OnTouchSeasoningEnd(DragObject obj)
    {
        // Checks slots in list order and acts on the first unlocked cone whose top layer lies
        // within 60 units of the drop. The dragged object's name is used as the topping's sprite
        // name.
        DragItem item = obj as DragItem;
        for (int i = 0; i < mConePositionList.Count; i++)
        {
            if (mConePositionList[i].transform.childCount != 0)
            {
                P006Cone component = mConePositionList[i].transform.GetChild(0).gameObject.GetComponent<P006Cone>();
                if (component != null && !component.IsLocked && item.IsTriggerPointsInCircularRegionByScreenCoord(component.GetTopGameObject(), 60.0f))
                {
                    // PutSeasoning returns false for a cone with no scoop or with a topping
                    // already on, and the loop then tries the next slot.
                    if (component.PutSeasoning(item.gameObject.name, 0.6f))
                    {
                        // Both stay disabled through the whole pour animation and are re-enabled
                        // only in its last callback.
                        component.enabled = false;
                        item.enabled = false;

                        TweenParms parms1 = new TweenParms();
                        // Moves the bottle over 0.3 s to just above-left of the top scoop, then
                        // bursts a particle effect 65 units above that scoop.
                        parms1.Prop("position", component.GetTopGameObject().transform.position + new Vector3(-0.15f, 0.15f, 0));
                        parms1.OnComplete(delegate() {
                            ParticleControl psControl = ParticleControl.Generate(component.GetTopGameObject(), new Vector3(0, 65, 0), item.gameObject.name);
                            psControl.Emit(1.0f);

                            Sequence mySequence = new Sequence();
                            // Shake: 0.1 s up by 0.08 and 0.1 s back, looped 5 times, about 1 s in
                            // all. The positions are read once the move has finished.
                            mySequence.Append(HOTween.To(item.transform, 0.1f, new TweenParms().Prop("position", item.transform.position + new Vector3(0, 0.08f, 0), false)));
                            mySequence.Append(HOTween.To(item.transform, 0.1f, new TweenParms().Prop("position", item.transform.position, false)));
                            mySequence.loops = 5;
                            mySequence.PlayForward();
                            
                            // Tweens localScale to its current value, so nothing visible changes.
                            // It only waits 1.01 s, just past the shake, before re-enabling both
                            // and sending the bottle back.
                            TweenParms parms = new TweenParms();
                            parms.Prop("localScale", item.gameObject.transform.localScale);
                            parms.OnComplete(delegate() {
                                component.enabled = true;
                                item.enabled = true;
                                item.GoBack(true);
                            });
                            HOTween.To(item.transform, 1.01f, parms);
                        });
                        HOTween.To(item.transform, 0.3f , parms1);
                        // Returns true straight away; the animation carries on through its tweens.
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 在冰激凌锥体被拖拽时触发.
    /// </summary>
    /// <returns>
    /// 已处理返回true,否则返回false
    /// </returns>
    protected bool OnConesMoving(DragObject obj, Vector2 delta)
    {
        // Handler for dragging a placed cone. A cone holding at least one scoop goes first to
        // TakeoutTheTrash, then to EatFood with its recipe. An empty cone goes to neither, and
        // false is returned.
        P006Cone cone = obj as P006Cone;

        if (cone.CanDrop())
        {
            if (TakeoutTheTrash(cone))
            {
                return true;
            }
        }

        if (cone.CanDrop())
        {
            if (EatFood(cone, cone.CalcRecipe()))
            {
                return true;
            }
        }

        return false;
    }
	

    /// <summary>
    /// 在空锥体被拖拽时触发.
    /// </summary>
    /// <returns>
    /// 已处理返回true,否则返回false
    /// </returns>
    protected bool OnEmptyConesMoving(DragObject obj, Vector2 delta)
    {
        DragItem item = obj as DragItem;
        for (int i = 0; i < mConePositionList.Count; i++)
        {
            // While the newbie guide is running, only the first slot accepts a cone.
            if (IsNewbieGuiding() && mConePositionList[i].name != "conePositionSign1")
            {
                continue;
            }
            // A slot takes a cone only if it is empty and the drag point is within 80 units.
            if (mConePositionList[i].transform.childCount == 0 && item.IsTriggerPointsInCircularRegionByScreenCoord(mConePositionList[i], 80.0f))
            {
                Common.PlaySoundEffect("P006:002");
                // The new cone is parented to the slot. This marks the slot as taken for later
                // drops and lets the scoop and topping handlers find the cone.
                P006Cone cone = P006Cone.Generate(mConePositionList[i], item);
                cone.OnMoving += OnConesMoving;
                cone.TouchBeginSoundID = "P006:006";

                // Calls LaunchGuideMove from cream003 toward the first slot.
                LaunchGuideMove(GameObject.Find("cream003"), new Vector3(-0.07f, -0.15f, 0), 
                                GameObject.Find("conePositionSign1"), new Vector3(0.05f, 0, 0), 
                                new Vector3(-0.13f, -0.15f, 0), 
                                0.8f, true);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 在冰激凌勺拖拽结束被抬起触发.
    /// </summary>
    /// <returns>
    /// 处理了返回ture,否则返回false
    /// </returns>
    /// <description>
    /// 1. 判断是否有空的并且有底的冰激凛锥体
    /// 2. 虚幻掉这些添加到冰激凌推按上
    /// </description>
    protected bool OnTouchSpoonEnd(DragObject obj)
    {
        // Same slot walk as the topping handler, but with an 80-unit radius. The scoop object's
        // name is used as the cream sprite name.
        DragItem item = obj as DragItem;

        for (int i = 0; i < mConePositionList.Count; i++)
        {
            if (mConePositionList[i].transform.childCount != 0)
            {
                P006Cone component = mConePositionList[i].transform.GetChild(0).gameObject.GetComponent<P006Cone>();
                if (component != null && !component.IsLocked && item.IsTriggerPointsInCircularRegionByScreenCoord(component.GetTopGameObject(), 80.0f))
                {
                    if (component.PutSnowBall(item.name, 0.6f))
                    {
						item.enabled = false;
                        component.enabled = false;
                        TweenParms parms1 = new TweenParms();
                        // GetTopGameObject is called after PutSnowBall, so the scoop moves toward
                        // the newly added top layer.
                        parms1.Prop("position", component.GetTopGameObject().transform.position + new Vector3(0.1f, 0.2f, 0), false);
                        parms1.OnComplete(delegate() {
                            // parms1 is reused inside each callback: move over 0.3 s, rotate to 25
                            // degrees over 0.3 s, then fade the sprite to 0.01 over 0.5 s, about
                            // 1.1 s in all.
                            parms1 = new TweenParms();
                            parms1.Prop("localRotation", new Vector3(0, 0, 25), false);
                            parms1.OnComplete(delegate() {
                                parms1 = new TweenParms();
                                parms1.Prop("alpha", 0.01f, false);
                                parms1.OnComplete(delegate() {
                                    item.enabled = true;
                                    component.enabled = true;
									// The scoop and the cone are re-enabled, and the scoop sent
									// back, only after the fade.
									item.GoBack(0, 0, true);

                                    // 增加新手向导
                                    if(mGuide != null)
                                    {
                                        // While a guide is active, it then points from the first
                                        // slot to the ready guest's mouth.
                                        LaunchGuideMove(GameObject.Find("conePositionSign1"), new Vector3(0.1f, 0, 0), 
                                            QueryReadyGuest().MouthLocation, new Vector3(0.05f, -0.05f, 0), 
                                            new Vector3(0f, 0.1f, 0), 
                                            1f, false);	
                                    }
                                });
                                HOTween.To(item.gameObject.GetComponent<UISprite>(), 0.5f, parms1);
                            });
                            HOTween.To(item.transform, 0.3f, parms1);
                        });
                        HOTween.To(item.transform, 0.3f, parms1);
                        return true;
                    }
                }
            }
        }
        return false;
    }
	
	protected override void OnNotifyGuideStart ()
	{
		base.OnNotifyGuideStart ();
		
        // The guide opens by pointing from empty cone cone1 to the first slot.
        LaunchGuideMove(GameObject.Find("cone1"), new Vector3(0.1f, -0.1f, 0), 
            GameObject.Find("conePositionSign1"), new Vector3(0.1f, -0.05f, 0), 
            1f, false);
	}

    protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe)
    {
        // "none" entries mark empty picks. Random.Range with ints excludes the maximum, so with 7
        // entries a draw returns 0 to 6.
        string[] myCreams = { "cream001", "cream002", "cream003", "cream004", "cream005", "cream006", "none" };
        string[] mySeasonings = { "seasoning_placed_001", "seasoning_placed_002", "seasoning_placed_003", "seasoning_placed_004", "none", "none", "none" };
        // Four real toppings among seven entries give a topping in 4 of 7 orders.
        string mySeasoning = mySeasonings[Random.Range(0, mySeasonings.Length)];
        List<string> myChosenCreams;

        myChosenCreams = new List<string>();
        recipe = new Recipe();
        // Guide orders are fixed: one cream003 scoop and no topping, matching where the guide
        // points.
        if (IsNewbieGuiding())
        {
            mySeasoning = "none";
            recipe.Add("cream003", 1);
            myChosenCreams.Add("cream003");
        }
        else
        {
            if (mySeasoning != "none")
            {
                recipe.Add(mySeasoning, 1);
            }

            // A range up to Length-1 never reaches the last entry, so every order has at least one
            // real scoop.
            myChosenCreams.Add(myCreams[Random.Range(0, myCreams.Length-1)]);
            // Two more draws each add a scoop unless they hit "none". That gives 1 to 3 scoops,
            // within the three PutSnowBall allows, and repeats are possible.
            for (int i = 0; i < 2; i++)
            {
                string myCream = myCreams[Random.Range(0, myCreams.Length)];
                if (myCream != "none")
                {
                    myChosenCreams.Add(myCream);
                }
            }
            for (int i = 0; i < myChosenCreams.Count; i++)
            {
                recipe.Add(myChosenCreams[i], 1);
            }
        }
        
        // The picture uses the same names as the recipe and is shown at half scale.
        content = P006Cone.GenerateTips(mySeasoning, myChosenCreams, P006Atlas);
        scale = 0.5f;
    }

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P006;
    }

    /// <summary>
    /// 初始化空的锥体事件
    /// </summary>
    protected void InitEmptyCones()
    {
        DragItem component = null;
        for (int i = 1; i <= 3; i++)
        {
            // cone1 to cone3 create new cones when dragged onto a slot.
            component = GameObject.Find("cone" + i).GetComponent<DragItem>();
            component.OnMoving += OnEmptyConesMoving;
            component.TouchBeginSoundID = "P006:001";
        }
    }

    /// <summary>
    /// 初始化冰激凌锥体的位置
    /// </summary>
    protected void InitConePosition()
    {
        // Two slots, conePositionSign1 and conePositionSign2. The guide checks rely on the first
        // one's name.
        mConePositionList = new List<GameObject>();
        for (int i = 1; i <= 2; i++)
        {
            mConePositionList.Add(GameObject.Find("conePositionSign" + i));
        }
    }

    /// <summary>
    /// 初始化冰激凌
    /// </summary>
    protected void InitSpoon()
    {
        DragItem component = null;
        for (int i = 1; i <= 6; i++)
        {
            // cream001 to cream006 drop scoops when released over a cone.
            component = GameObject.Find("cream00" + i).GetComponent<DragItem>();
            component.OnTouchEnd += OnTouchSpoonEnd;
            component.TouchBeginSoundID = "P006:003";
        }
    }

    /// <summary>
    /// 初始化调料
    /// </summary>
    protected void InitSeasoning()
    {
        DragItem component = null;
        for (int i = 1; i <= 4; i++)
        {
            // seasoning_placed_001 to seasoning_placed_004 drop toppings when released over a
            // cone.
            component = GameObject.Find("seasoning_placed_00" + i).GetComponent<DragItem>();
            component.OnTouchEnd += OnTouchSeasoningEnd;
            component.TouchBeginSoundID = "P006:004";
        }
    }
    #endregion // 受保护的方法
}
