/*
 * Models a cone in the ice-cream scene. Generate builds a P006Cone from a dragged empty cone, and
 * SuperStart settles it into its slot. The cone then takes up to three scoops through PutSnowBall
 * and one topping through PutSeasoning; the topping needs at least one scoop and blocks any
 * further scoops. Both placement methods stack child sprites above the cone image on a 63-unit
 * base with a 30-unit step, and set IsLocked until the new sprite has faded in. GenerateTips draws
 * the same stacked layout as a standalone order picture, and CalcRecipe turns the placed names
 * into a Recipe.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// P006冰淇淋锥体。
/// </summary>
public class P006Cone : DragItem
{
	#region 成员
	/// <summary>
	/// Sprite names of the placed scoops, bottom first. Its count also names each scoop's child
	/// object and caps placement at three.
	/// </summary>
	protected List<string> mCreams; // 放置的冰淇淋线表
	/// <summary>
	/// Sprite name of the topping, or string.Empty while none is placed. A non-empty value blocks
	/// both further scoops and a second topping.
	/// </summary>
	protected string mSeasoning; // 放置的调味品
	/// <summary>
	/// The cone's own sprite. Its atlas and depth are the base for every scoop and topping sprite
	/// added on top.
	/// </summary>
	protected UISprite mEggRollSprite; // EggRoll精灵，里面通过了下层放置图片
    #endregion // 成员
    #region 静态方法

    /// <summary>
    /// 产生冰淇淋复合tips对象。
    /// </summary>
    /// <param name='seasoning'>
    /// 调味品图片名。
    /// </param>
    /// <param name='recipes'>
    /// 冰淇淋列表。
    /// </param>
    /// <returns>
    /// 新产生的复合Tips对象。
    /// </returns>
    public static GameObject GenerateTips(string seasoning, List<string> recipes, UIAtlas atlas)
    {
        // Depth starts at 10 and rises by one per sprite, so each layer draws over the one below.
        // The offset tracks the height of the next scoop.
        int curDepth = 10;
        float curOffsetY = 0.0f;
        UISprite tempSprite;

        // The returned root carries no sprite itself. All layers go under a single child, so the
        // caller can place and scale the whole picture at once.
        GameObject result = new GameObject();
        GameObject item = NGUITools.AddChild(result);
        
        tempSprite = NGUITools.AddSprite(item, atlas , "cone001");
        tempSprite.MakePixelPerfect();
        tempSprite.depth = curDepth++;
        curOffsetY = 63.0f;

        // Scoops go at heights 63, 93 and 123, the same heights PutSnowBall uses on a real cone.
        for (int i = 0; i < recipes.Count; i++)
        {
            tempSprite = NGUITools.AddSprite(item, atlas, recipes[i]);
            tempSprite.MakePixelPerfect();
            tempSprite.transform.localPosition = new Vector3(0, curOffsetY, 0);
            tempSprite.depth = curDepth++;
            curOffsetY += 30;
        }
        // Steps back to the top scoop's height, e.g. 93 for two scoops. With an empty list this
        // leaves 33.
        curOffsetY -= 30;

        // "none" marks an order without a topping. The topping gets the depth just above the top
        // scoop.
        if (seasoning != "none")
        {
            tempSprite = NGUITools.AddSprite(item, atlas, seasoning);
            tempSprite.MakePixelPerfect();
            tempSprite.transform.localPosition = new Vector3(0, curOffsetY, 0);
            tempSprite.depth = curDepth;
        }

        return result;
    }


    /// <summary>
    /// 产生一个冰淇淋锥体对象
    /// </summary>
    /// <returns>
    /// 冰淇淋锥体对象
    /// </returns>
    /// <param name='parent'>
    /// 父对象.
    /// </param>
    /// <param name='item'>
    /// 被拖拽的空锥体.
    /// </param>
    public static P006Cone Generate(GameObject parent, DragItem item)
    {
        GameObject result = null;
        P006Cone component = null;

        // Creates a fresh cone sprite under the slot object, copying atlas and depth from the
        // dragged item, and starts it at the dragged item's world position. SuperStart then tweens
        // it to the slot's origin.
        UISprite sprite = item.gameObject.GetComponent<UISprite>();
        UISprite tempSprite = NGUITools.AddSprite(parent, sprite.atlas , "cone001");
		tempSprite.MakePixelPerfect();
		tempSprite.depth = sprite.depth;

        result = tempSprite.gameObject;
        component = result.AddComponent<P006Cone>();
        // Touch feedback: raises the draw order by 20, nudges the cone up, and scales it slightly
        // while held, with no rotation.
        component.TouchIncreaseZorder = 20;
        component.TouchEffectPositionBy = new Vector3(0, 5.0f, 0);
        component.TouchEffectRotationBy = Vector3.zero;
        component.TouchEffectScaleBy = Vector3.one * 0.03f;
        component.transform.position = item.transform.position;
        component.EffectDuration = 0.2f;
        component.name = "p006_cone";

        // Resets the dragged item: its alpha is restored from GobackSpriteAlpha, its running
        // tweens are killed, and GoBack is called with zero values.
        sprite = item.gameObject.GetComponent<UISprite>();
        sprite.alpha = item.GobackSpriteAlpha;
        HOTween.Kill(sprite);
        item.GoBack(0.0f, 0.0f, true);

        return component;
    }
    #endregion // 静态方法
    #region 公有方法/属性
    /// <summary>
    /// True while a scoop or topping is fading in. The scene's drop handlers skip locked cones, so
    /// placements do not overlap.
    /// </summary>
    public bool IsLocked
    {
        get;
        set;
    }
    #endregion // 公有方法/属性
    #region 私有和受保护的方法
    /// <summary>
    /// Disables input while the cone tweens to the slot origin over 0.2 s, then drops its depth to
    /// -8 and re-enables it. The fields are first set here, so PutSnowBall, PutSeasoning and
    /// CalcRecipe work only after this has run.
    /// </summary>
    protected override void SuperStart()
    {
        base.SuperStart();
        this.enabled = false;
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", Vector3.zero);
        parms.OnComplete(delegate() {
            this.gameObject.GetComponent<UISprite>().depth = -8;
            this.enabled = true;
        });
        HOTween.To(this.gameObject.transform, 0.2f, parms);
        mCreams = new List<string>();
        mSeasoning = string.Empty;
        mEggRollSprite = this.gameObject.GetComponent<UISprite>();
        IsLocked = false;
    }
    #endregion // 私有和受保护的方法
    #region 公有方法
    /// <summary>
    /// 放置一个雪球
    /// </summary>
    /// <param name='creamName'>
    /// 冰激凌名.
    /// </param>
    /// <param name='delay'>
    /// 开始延迟
    /// </param>
    public bool PutSnowBall(string creamName, float delay)
    {
        bool result = false;
        // Refused once three scoops exist or a topping is on; the method then returns false and
        // changes nothing.
        if (mCreams.Count < 3 && mSeasoning == string.Empty)
        {
            mCreams.Add(creamName);
            UISprite tempSprite = NGUITools.AddSprite(this.gameObject, mEggRollSprite.atlas , creamName);
            tempSprite.MakePixelPerfect();
            // Height for the nth scoop is 63 + (n-1)*30, so 63, 93 and 123 for the first to third.
            tempSprite.transform.localPosition = new Vector3(0, 63.0f + (mCreams.Count - 1) * 30.0f, 0);
            tempSprite.depth = mEggRollSprite.depth + mCreams.Count;
            tempSprite.alpha = 0.01f;
            // Naming the child "1", "2" or "3" lets GetTopGameObject find the top scoop by count.
            tempSprite.gameObject.name = mCreams.Count.ToString();
            result = true;
            Common.PlaySoundEffect("P006:008");


            // The scoop starts nearly transparent and fades to full over 0.6 s after the given
            // delay. IsLocked is set once the tween is created and cleared when it completes.
            TweenParms parms = new TweenParms();
            parms.Prop("alpha", 1.0f);
            parms.Delay(delay);
            parms.OnComplete(delegate() {
                IsLocked = false;
            });
            HOTween.To(tempSprite, 0.6f, parms);
            IsLocked = true;
        }
        return result;
    }

    /// <summary>
    /// 放置一个调味品
    /// </summary>
    /// <param name='seasoning'>
    /// 调味品名.
    /// </param>
    /// <param name='delay'>
    /// 开始延迟。
    /// </param>
    public bool PutSeasoning(string seasoning, float delay)
    {
        bool result = false;
        // A topping needs at least one scoop and can be placed only once.
        if (mCreams.Count >= 1 && mSeasoning == string.Empty)
        {
            UISprite tempSprite = NGUITools.AddSprite(this.gameObject, mEggRollSprite.atlas , seasoning);
            tempSprite.MakePixelPerfect();
            // Sits 5 units above the top scoop, e.g. 98 with two scoops, and draws one depth above
            // it. It gets no numeric name, so GetTopGameObject still returns the top scoop.
            tempSprite.transform.localPosition = new Vector3(0, 68.0f + (mCreams.Count - 1) * 30.0f, 0);
            tempSprite.depth = mEggRollSprite.depth + mCreams.Count + 1;
            tempSprite.alpha = 0.01f;
            mSeasoning = seasoning;
            result = true;
            Common.PlaySoundEffect("P006:005");

            TweenParms parms = new TweenParms();
            parms.Prop("alpha", 1.0f);
            parms.Delay(delay);
            parms.OnComplete(delegate() {
                IsLocked = false;
            });
            HOTween.To(tempSprite, 1.2f, parms);
            IsLocked = true;
            
        }
        return result;
    }

    /// <summary>
    /// 得到最上层的冰淇淋对象,没有的话就是返回底层图片对象
    /// </summary>
    /// <returns>
    /// The top game object.
    /// </returns>
    public GameObject GetTopGameObject()
    {
        Transform curTransform = null;

        // Looks up the child named after the scoop count. With no scoops, "0" matches nothing and
        // the cone itself is returned.
        curTransform = this.gameObject.transform.Find(mCreams.Count.ToString());
        return curTransform == null ? this.gameObject : curTransform.gameObject;
    }


    /// <summary>
    /// 根据放置的东西算出配方
    /// </summary>
    public Recipe CalcRecipe()
    {
        // Adds each scoop name with quantity 1 in placement order, then the topping if one was
        // placed.
        Recipe result = new Recipe();
        for (int i = 0; i < mCreams.Count; i++)
        {
            result.Add(mCreams[i], 1);
        }

        if(mSeasoning != string.Empty)
        {
            result.Add(mSeasoning, 1);
        }
        return result;
    }

    /// <summary>
    /// 判断是否可以扔进垃圾桶。
    /// </summary>
    public bool CanDrop()
    {
        // A cone qualifies for the trash or a guest only once it holds a scoop.
        return mCreams.Count > 0;
    }
    #endregion // 公有方法
}
