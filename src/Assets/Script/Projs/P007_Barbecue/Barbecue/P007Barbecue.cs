/*
 * Drives a food item on the grill. GenerateByFood copies a dropped food into two overlapping
 * sprites, a visible one and a mirrored one at near-zero alpha, and crossfading between them shows
 * the food being turned over. SuperStart tweens the food into place and starts a timed chain run
 * by Invoke: clicks flip it for 4 s, OnCookBegin locks it, OnCooking swaps in the "_cooked" art
 * 0.6 s later, and OnCookEnd, another 0.6 s on, makes it draggable with a glow. PutBottle adds one
 * spice with its own animation, and CalcRecipe reports the cooked food plus that spice.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// 烤架对象.
/// </summary>
public class P007Barbecue : DragItem
{
    #region 成员变量
    /// <summary>
    /// Child holding the spice icon. Its name is the bottle's sprite name and feeds CalcRecipe. It
    /// exists only after PutBottle.
    /// </summary>
    protected GameObject mBottle; // 香料器
    /// <summary>
    /// Glow created in OnCookEnd and kept alive, so it can be stopped and re-emitted as the food is
    /// picked up and put back.
    /// </summary>
    protected ParticleControl mEffect; // 菜的闪烁
    /// <summary>
    /// True while PutBottle's animation runs, so OnCookEnd does not re-enable touch in the middle
    /// of it.
    /// </summary>
    protected bool mIsputting; // 正在放置调料中。
    #endregion // 成员变量
    #region 公有方法/属性
    /// <summary>
    /// The food's name is copied onto the new object because CalcRecipe builds the cooked name from
    /// it.
    /// </summary>
    public static P007Barbecue GenerateByFood(DragItem food, GameObject parent)
    {
        // 创建新的对象。
        GameObject result = NGUITools.AddChild(parent);
        UISprite sprite = food.gameObject.GetComponent<UISprite>();
        UISprite curSprite = NGUITools.AddSprite(result, sprite.atlas, sprite.spriteName);
        curSprite.MakePixelPerfect();
        curSprite.depth = sprite.depth;
        // The mirror copy starts at alpha 0.01 with x-scale -1. Fading it in while the first fades
        // out reads as turning the food over.
        UISprite mirroredSprite = NGUITools.AddSprite(result, sprite.atlas , sprite.spriteName);
        mirroredSprite.MakePixelPerfect();
        mirroredSprite.depth = sprite.depth;
        mirroredSprite.gameObject.transform.localScale = new Vector3(-1, 1, 1);
        mirroredSprite.alpha = 0.01f;
        result.transform.localScale = food.transform.localScale;
        result.transform.position = food.transform.position;
        result.name = food.gameObject.name;

        // 添加对象
        P007Barbecue component = result.AddComponent<P007Barbecue>();
        // CurSprite starts as the shown face and TempSprite as the hidden one. IsInverse false
        // means CurSprite is the visible face.
        component.CurSprite = curSprite;
        component.TempSprite = mirroredSprite;
        component.IsInverse = false;
        component.IsPutSpices = false;
        component.TouchIncreaseZorder = 10;

        return component;
    }

    /// <summary>
    /// 得到或设置当前精灵
    /// </summary>
    public UISprite CurSprite
    {
        get;
        set;
    }
    /// <summary>
    /// 得到或设置另一个精灵
    /// </summary>
    public UISprite TempSprite
    {
        get;
        set;
    }

    /// <summary>
    /// 得到或设置是否已经翻滚过
    /// </summary>
    public bool IsInverse
    {
        get;
        set;
    }

    /// <summary>
    /// 是否已经放置了调味品.
    /// </summary>
    public bool IsPutSpices
    {
        get;
        set;
    }
    #endregion // 公有方法/属性
    #region 受保护的方法
    protected override void SuperStart()
    {
        base.SuperStart();
        // Dragging stays off until cooking ends, and touch is disabled while the food tweens to
        // the parent's origin over 0.3 s.
        TouchEffectRotationBy = Vector3.zero;
        TouchEffectPositionBy = Vector3.zero;
        TouchEffectScaleBy = Vector3.one * 0.06f;
        CanDragMove = false;
        this.enabled = false;

        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", Vector3.zero);
        // On arrival, both faces drop 10 depth levels and a sizzle effect plays for 6 s with its
        // render queue set to 2004.
        parms.OnComplete(delegate() {
            this.enabled = true;
            CurSprite.depth = CurSprite.depth - 10;
            TempSprite.depth = TempSprite.depth - 10;
            ParticleControl psControl = ParticleControl.Generate(this.gameObject, Vector3.zero, "food_bbq02");
            psControl.Emit(6.0f);
            psControl.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 2004;
        });
        HOTween.To(this.gameObject.transform, 0.3f, parms);

        OnClick += OnClickMe;
        // Clicks can flip the food during the first 4 s; OnCookBegin then closes that window. The
        // sound started here is stopped in OnCookEnd.
        Invoke("OnCookBegin", 4.0f);
        Common.PlaySoundEffect("P007:002");
    }

    /// <summary>
    /// 开始煎烤
    /// </summary>
    protected void OnCookBegin()
    {
        // Removes the click handler and input, scales the food back to one over 0.3 s, and waits
        // 0.6 s before OnCooking.
        OnClick -= OnClickMe;
        enabled = false;
        RemoveEventFocus();
        TweenParms parms = new TweenParms();
        parms.Prop("localScale", Vector3.one);
        HOTween.To(gameObject.transform, 0.3f, parms);
        Invoke("OnCooking", 0.6f);
    }

    /// <summary>
    /// 完成煎烤开始翻面
    /// </summary>
    protected void OnCooking()
    {
        // In either branch, the hidden face gets the "_cooked" sprite and an x-scale and fades in
        // over 0.3 s, while the shown face fades out over 0.6 s. IsInverse true means TempSprite
        // was the face showing.
        CurSprite.depth = 0;
        TempSprite.depth = 0;

        if (IsInverse)
        {
            CurSprite.transform.localScale = new Vector3(-1, 1, 1);
            CurSprite.spriteName = CurSprite.spriteName + "_cooked";
            TweenParms parms = new TweenParms();
            parms.Prop("alpha", 0.01f);
            HOTween.To(TempSprite, 0.6f, parms);
            parms = new TweenParms();
            parms.Prop("alpha", 1f);
            HOTween.To(CurSprite, 0.3f, parms);
        }
        else
        {
            TempSprite.transform.localScale = new Vector3(1, 1, 1);
            TempSprite.spriteName = TempSprite.spriteName + "_cooked";
            TweenParms parms = new TweenParms();
            parms.Prop("alpha", 1f);
            HOTween.To(TempSprite, 0.3f, parms);
            parms = new TweenParms();
            parms.Prop("alpha", 0.01f);
            HOTween.To(CurSprite, 0.6f, parms);
        }

        // OnCookEnd runs 0.6 s later, when both fades are done.
        Invoke("OnCookEnd", 0.6f);
    }

    /// <summary>
    /// 完成了烤肉
    /// </summary>
    protected void OnCookEnd()
    {
        Common.StopSoundEffect("P007:002");

        // Touch stays disabled while PutBottle is animating; its final callback turns touch back
        // on instead.
        if (!mIsputting)
        {
            enabled = true;
        }
        // From here the food can be dragged, and the touch-begin and go-back handlers toggle the
        // glow and the spice icon.
        CanDragMove = true;
        IsAutoMoveToCenter = true;
        OnTouchBegin += OnTouchMeBegin;
        OnGoBack += OnDoGoBack;
        // IsAutoDestroy is false so the same effect can be stopped and re-emitted many times.
        mEffect = ParticleControl.Generate(this.gameObject, Vector3.zero, "food_done");
        mEffect.IsAutoDestroy = false;
        mEffect.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 2004;
    }

    /// <summary>
    /// 在点击自身的时候触发,用于处理翻转时间.
    /// </summary>
    /// <returns>
    /// 已处理返回true,否则返回false
    /// </returns>
    protected bool OnClickMe(DragObject obj)
    {
        // Each click toggles which face shows. Killing both sprites' tweens first lets a quick
        // second click reverse a fade midway. The incoming face fades in over 0.15 s and the
        // outgoing one out over 0.3 s.
        IsInverse = !IsInverse;
        HOTween.Kill(CurSprite);
        HOTween.Kill(TempSprite);
        if (IsInverse)
        {
            TweenParms parms = new TweenParms();
            parms.Prop("alpha", 1f);
            HOTween.To(TempSprite, 0.15f, parms);
            parms = new TweenParms();
            parms.Prop("alpha", 0.01f);
            HOTween.To(CurSprite, 0.3f, parms);
        }
        else
        {
            TweenParms parms = new TweenParms();
            parms.Prop("alpha", 0.01f);
            HOTween.To(TempSprite, 0.3f, parms);
            parms = new TweenParms();
            parms.Prop("alpha", 1f);
            HOTween.To(CurSprite, 0.15f, parms);
        }
        // Returns false in every case.
        return false;
    }

    /// <summary>
    /// 当走开的时候关闭光效
    /// </summary>
    protected bool OnTouchMeBegin(DragObject obj)
    {
        // Subscribed only in OnCookEnd, after mEffect exists.
        mEffect.Stop();
        if (IsPutSpices)
        {
            HideSpices();
        }
        return false;
    }

    /// <summary>
    /// 当还回原位时开启光效
    /// </summary>
    protected bool OnDoGoBack(DragObject obj)
    {
        // Restarts the glow when the food is put back, and shows the spice icon again if one was
        // added.
        mEffect.Emit(100000000f);
        if (IsPutSpices)
        {
            ShowSpices();
        }
        return false;
    }
    #endregion // 受保护的方法
    #region 公有方法

    public bool PutBottle(DragObject obj, TweenDelegate.TweenCallback callback)
    {
        bool result = false;

        // A spice can be added only once. Later calls return false and change nothing.
        if (!IsPutSpices)
        {
            DragItem item = obj as DragItem;
            // The bottle and the food stay disabled until the last callback of the chain below.
            item.enabled = false;
            this.enabled = false;
            IsPutSpices = true;
            mIsputting = true;
            
            UISprite sprite = obj.gameObject.GetComponent<UISprite>();
            mBottle = NGUITools.AddChild(this.gameObject);
            mBottle.name = sprite.spriteName;

            // mBottle holds a tipbox and a half-scale bottle icon, both at alpha 0.001, and is
            // itself at scale 2. This is the hidden state HideSpices uses, so ShowSpices at the
            // end grows it back to scale 1 and fades it in.
            UISprite tempSprite = NGUITools.AddSprite(mBottle ,sprite.atlas , "tipbox");
            tempSprite.MakePixelPerfect();
            tempSprite.alpha = 0.001f;
            tempSprite.depth = CurSprite.depth + 1;

            tempSprite = NGUITools.AddSprite(mBottle, sprite.atlas, sprite.spriteName);
            tempSprite.MakePixelPerfect();
            tempSprite.alpha = 0.001f;
            tempSprite.depth = CurSprite.depth + 2;
            tempSprite.transform.localScale = Vector3.one * 0.5f;

            mBottle.transform.localScale = Vector3.one * 2f;
            mBottle.transform.localPosition = new Vector3(75, 25, 0);

            // Chain: the bottle moves above-left of the food in 0.15 s, crossfades to its "_01"
            // art, shakes while spice particles fall, waits, and finally shows the icon and calls
            // back.
            TweenParms parms = new TweenParms();
            parms.Prop("position", this.transform.position + new Vector3(-0.15f, 0.2f, 0));
            parms.OnComplete(delegate() {
                // The "_01" overlay is added at the bottle's spot under the bottle's parent. It
                // fades in over 0.3 s while the bottle sprite fades out over 0.5 s.
                tempSprite = NGUITools.AddSprite(item.transform.parent.gameObject, sprite.atlas, item.TouchSpriteName + "_01");
                tempSprite.MakePixelPerfect();
                tempSprite.alpha = 0.01f;
                tempSprite.depth = sprite.depth + 1;
                tempSprite.gameObject.transform.localPosition = sprite.transform.localPosition;

                parms = new TweenParms();
                parms.Prop("alpha", 1f);
                HOTween.To(tempSprite, 0.3f, parms);

                parms = new TweenParms();
                parms.Prop("alpha", 0.01f);
                parms.OnComplete(delegate(){
                    Common.PlaySoundEffect("P007:004");

                    // tempSprite now holds the overlay, so the bottle takes over its art and full
                    // alpha, and the overlay is destroyed.
                    sprite.spriteName = tempSprite.spriteName;
                    sprite.MakePixelPerfect();
                    sprite.alpha = 1f;
                    Destroy(tempSprite.gameObject);

                    ParticleControl psControl = ParticleControl.Generate(item.gameObject.transform.parent.gameObject, item.gameObject.transform.localPosition + new Vector3(50, 60, 0) , "drop_tiaoliao_" + item.gameObject.name);
                    psControl.Emit(1.5f);
                    psControl.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 2004;
                    // Shake of 0.15 s up and 0.15 s back, five times, about 1.5 s in all.
                    Sequence mySequence = new Sequence();
                    mySequence.Append(HOTween.To(item.transform, 0.15f, new TweenParms().Prop("position", item.transform.position + new Vector3(0, 0.1f, 0), false)));
                    mySequence.Append(HOTween.To(item.transform, 0.15f, new TweenParms().Prop("position", item.transform.position, false)));
                    mySequence.loops = 5;
                    mySequence.PlayForward();

                    // Tweening localScale to its own value only waits 1.6 s, just past the shake,
                    // before finishing.
                    parms = new TweenParms();
                    parms.Prop("localScale", this.gameObject.transform.localScale);
                    parms.OnComplete(delegate() {
                        ShowSpices();
                        enabled = true;
                        item.enabled = true;
                        item.GoBack(true);
                        // The caller's callback runs after touch is restored and before mIsputting
                        // is cleared.
                        callback.Invoke();
                        mIsputting = false;
                    });
                    HOTween.To(this.gameObject.transform, 1.6f, parms);
                });
                HOTween.To(sprite, 0.5f, parms);
            });
            HOTween.To(item.gameObject.transform, 0.15f, parms);

            result = true;
        }
        return result;
    }

    /// <summary>
    /// 显示香料
    /// </summary>
    protected void ShowSpices()
    {
        // Killing the icon's scale tween first keeps a show and a hide from running at the same
        // time.
        HOTween.Kill(mBottle.transform);
        WJNGUITools.TintToChildren(mBottle, new Color(1, 1, 1, 1), 0.3f);
        TweenParms parms = new TweenParms();
        parms.Prop("localScale", Vector3.one);
        parms.Ease(EaseType.EaseInOutBack);
        HOTween.To(mBottle.transform, 0.3f, parms);
    }

    /// <summary>
    /// 隐藏香料
    /// </summary>
    protected void HideSpices()
    {
        HOTween.Kill(mBottle.transform);
        // The reverse of ShowSpices: tints the icon to alpha 0.001 and grows it to scale 2.
        WJNGUITools.TintToChildren(mBottle, new Color(1, 1, 1, 0.001f), 0.3f);
        TweenParms parms = new TweenParms();
        parms.Prop("localScale", Vector3.one * 2);
        parms.Ease(EaseType.EaseInOutBack);
        HOTween.To(mBottle.transform, 0.3f, parms);
    }

    /// <summary>
    /// 算出自己的菜谱
    /// </summary>
    public Recipe CalcRecipe()
    {
        Recipe result = new Recipe();
        // Expects PutBottle to have run, since mBottle is read without a check. The recipe is the
        // food name plus "_cooked", then the spice name.
        result.Add(this.gameObject.name + "_cooked", 1);
        result.Add(mBottle.name, 1);
        return result;
    }
    #endregion // 公有方法
}
