/*
 * Drives a tutorial overlay that darkens the screen except for a window around a target, with a
 * looping animated hand that shows a tap or a drag. Generate adds the prefab under the active UI
 * root, and Awake sizes the dark strips around the window and parks the mask off-screen. Each
 * Launch method first runs ResetState, which stops the current hint and fades the hand and the
 * waiting prompt. When the reset completes, MoveTo brings the mask window onto the target and a
 * looping hand sequence starts. Remove fades the mask out and destroys the object.
 */
using System.Linq;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween;

/// <summary>
/// 新手引导类
/// </summary>
public class GameGuide : MonoBehaviour
{
    public UIWidget MaskWidget;
    public UISprite SpriteTop;
    public UISprite SpriteBottom;
    public UISprite SpriteLeft;
    public UISprite SpriteRight;
    public UISprite SpriteCenter;
    public Collider CenterCollider;
    public UISprite SpriteHand;
    public UIWidget Waiting;
    /// <summary>
    /// Holds the looping hand sequence; both Launch methods store theirs here so that ResetState
    /// and Remove can kill it.
    /// </summary>
    protected Sequence mMoveHintSeq;
    protected Sequence mClickHintSeq;
    /// <summary>
    /// 引导入口
    /// </summary>
    public static GameGuide Generate()
    {
        GameObject root = WJNGUITools.GetActiveUIRootGameObject();
        GameObject go = NGUITools.AddChild(root, Resources.Load("UI/Common/Prefabs/GameGuide") as GameObject);//在当前场景根节点下
        return go.GetComponent<GameGuide>();
    }

    void Awake()
    {
        UIRoot root = WJNGUITools.GetActiveUIRoot();
        // Screen size in UI units. The top and bottom strips are six screen widths by four
        // heights. Each side strip is half that width minus 128, so the two sides leave a 256-unit
        // gap, 256 units tall, between them as the window.
        int screenWidth = (int)(Screen.width * root.pixelSizeAdjustment);
        int screenHeight = (int)(Screen.height * root.pixelSizeAdjustment);
        int noTransparencyWidth = screenWidth * 6;//防止对话框移动到屏幕外后露馅
        int noTransparencyHeight = screenHeight * 4;
        int maskSideWidth = noTransparencyWidth / 2 - 128;
        int maskSideHeight = 256;
        SpriteTop.SetDimensions(noTransparencyWidth, noTransparencyHeight);
        SpriteBottom.SetDimensions(noTransparencyWidth, noTransparencyHeight);
        SpriteLeft.SetDimensions(maskSideWidth, maskSideHeight);
        SpriteRight.SetDimensions(maskSideWidth, maskSideHeight);

        MaskWidget.transform.localPosition = new Vector3(0, -600, 0);//初始看不见的地方

        // Show only fades the hand, mask and waiting prompt to near-transparent; nothing appears
        // until a Launch method runs.
        Show();
    }

    protected void Show()
    {
        SpriteHand.alpha = 0.01f;
        MaskWidget.alpha = 0.01f;
        Waiting.alpha = 0.01f;
    }

    /// <summary>
    /// 返回NGUI界面坐标，用于将目标对象使用转场方式转移到某处
    /// </summary>
    protected Vector3 QueryNguiWorldPos(GameObject go)
    {
        // Objects under a UI root are projected with the UI camera, others with the main camera.
        // The screen point, with z zeroed, is mapped back through the UI camera, so scene objects
        // also get positions in UI world space.
        Camera cam = NGUITools.FindInParents<UIRoot>(go.transform)!=null ? UICamera.mainCamera : Camera.main;
        Vector3 result = cam.WorldToScreenPoint(go.transform.position);
        result.z = 0;
        result = UICamera.mainCamera.ScreenToWorldPoint(result);
        return result;
    }

    /// <summary>
    /// Kills the running hint and any tweens on the hand, the waiting prompt and the mask. Over 0.3
    /// s it then fades the hand and the prompt, restores hand and mask scale to 1 and fades the
    /// mask in. The callback fires when the mask scale tween ends, so the next step starts from a
    /// visible, unscaled mask.
    /// </summary>
    protected void ResetState(TweenDelegate.TweenCallback callback)
    {
        CenterCollider.enabled = true;
        if (mMoveHintSeq != null)
        {
            mMoveHintSeq.Kill();
        }
        if (mClickHintSeq != null)
        {
            mClickHintSeq.Kill();
        }
        mMoveHintSeq = null;
        mClickHintSeq = null;
        HOTween.Kill(Waiting);
        HOTween.Kill(SpriteHand);
        HOTween.Kill(MaskWidget);
        HOTween.Kill(MaskWidget.transform);
        
        TweenParms p1 = new TweenParms();
        p1.Prop("alpha", 0.01f);
        HOTween.To(SpriteHand, 0.3f, p1);//手透明

        p1 = new TweenParms();
        p1.Prop("localScale", Vector3.one);
        HOTween.To(SpriteHand.transform, 0.3f, p1);//手缩小至原比

        p1 = new TweenParms();
        p1.Prop("alpha", 0.01f);
        HOTween.To(Waiting, 0.3f, p1);//等待提示透明

        p1 = new TweenParms();
        p1.Prop("localScale", Vector3.one);
        p1.OnComplete(callback);
        HOTween.To(MaskWidget.transform, 0.3f, p1);//遮罩缩小至原比

        p1 = new TweenParms();
        p1.Prop("alpha", 1f);
        HOTween.To(MaskWidget, 0.3f, p1);//遮罩显示
    }

    /// <summary>
    /// Moves the mask to a world position and scale in 0.3 s with the center collider enabled; the
    /// Launch callbacks disable it once the mask arrives.
    /// </summary>
    protected void MoveTo(TweenDelegate.TweenCallback callback, Vector3 des, float scale = 1f)
    {
        CenterCollider.enabled = true;
        TweenParms p = new TweenParms();
        p.Prop("position", des);
        p.Prop("localScale", Vector3.one * scale);
        p.OnComplete(callback);
        HOTween.To(MaskWidget.transform, 0.3f, p);
    }


    protected void AddEffectToFinger()
    {
        AddEffectToFinger(Vector3.zero);
    }
    /// <summary>
    /// Spawns the tap particle beside the hand, offset by (-35, 40) plus the given offset in the
    /// hand's parent space. It and its first child are set 10 render queue slots above the root
    /// panel's starting queue.
    /// </summary>
    protected void AddEffectToFinger(Vector3 offset)
    {
        GameObject go = Instantiate(Resources.Load("Particles/GuideHit/GuideHit")) as GameObject;
        go.transform.parent = SpriteHand.transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = SpriteHand.transform.localPosition + new Vector3(-35f, 40f, 0) + offset;
        go.layer = SpriteHand.gameObject.layer;
        int rendererOffset = NGUITools.FindInParents<UIRoot>(gameObject).gameObject.GetComponent<UIPanel>().startingRenderQueue;
        go.GetComponent<RenderQueueAdjust>().RenderQueue = rendererOffset + 10;
        go.transform.GetChild(0).gameObject.GetComponent<RenderQueueAdjust>().RenderQueue = rendererOffset + 10;
    }

    public void Remove()
    {
        // Same teardown as ResetState, but without its fade-out tweens: only the mask fades, and
        // the object is destroyed when that fade ends.
        CenterCollider.enabled = true;
        if (mMoveHintSeq != null)
        {
            mMoveHintSeq.Kill();
        }
        if (mClickHintSeq != null)
        {
            mClickHintSeq.Kill();
        }
        mMoveHintSeq = null;
        mClickHintSeq = null;
        HOTween.Kill(SpriteHand);
        HOTween.Kill(MaskWidget);
        HOTween.Kill(MaskWidget.transform);

        TweenParms p1 = new TweenParms();
        p1.Prop("alpha", 0.01f);
        p1.OnComplete(delegate () //全部隐藏后自毁
            {
                Destroy(gameObject);
            });
        HOTween.To(MaskWidget, 0.3f, p1);//遮罩隐藏
    }

    /// <summary>
    /// 将遮罩移走，显示正常界面
    /// </summary>
    public void LaunchGuideWaiting()
    {
        // Once the reset completes, the waiting prompt fades in, and the mask fades out and is
        // parked again at the off-screen position.
        ResetState(delegate()
        {
            HOTween.Kill(Waiting);
            TweenParms p1 = new TweenParms();
            p1.Prop("alpha", 1f);
            HOTween.To(Waiting, 0.3f, p1);

            HOTween.Kill(MaskWidget);
            p1 = new TweenParms();
            p1.Prop("alpha", 0.01f);
            p1.OnComplete(delegate()
            {
                MaskWidget.transform.localPosition = new Vector3(0, -600, 0);
            });
            HOTween.To(MaskWidget, 0.3f, p1);
        });
    }

    /// <summary>
    /// 由src对象拖动到des对象的引导
    /// </summary>
    /// <param name="src">起始对象</param>
    /// <param name="srcOffset">起始对象的偏移</param>
    public void LaunchGuideMove(GameObject src, Vector3 srcOffset, GameObject des, Vector3 desOffset, float scale = 1f, bool needPressUp = false)
    {
        // Passes no display offset, so the window centers on src.
        LaunchGuideMove(src, srcOffset, des, desOffset, Vector3.zero, scale, needPressUp);
    }
    public void LaunchGuideMove(GameObject src, Vector3 srcOffset, GameObject des, Vector3 desOffset, Vector3 displayOffset, float scale = 1f, bool needPressUp = false)
    {
        // Hand positions are fixed now, at call time, not when the reset finishes.
        Vector3 srcPos = QueryNguiWorldPos(src) + srcOffset;
        Vector3 desPos = QueryNguiWorldPos(des) + desOffset;
        ResetState(delegate()
        {
            // The window goes to src plus displayOffset at the given scale. The hand then loops
            // forever: move to src, fade in, slide to des in 0.6 s, fade out.
            MoveTo(delegate()
            {
                CenterCollider.enabled = false;
                mMoveHintSeq = new Sequence();
                mMoveHintSeq.Append(HOTween.To(SpriteHand.transform, 0.15f, new TweenParms().Prop("position", srcPos)));//手移动到起始坐标
                mMoveHintSeq.Append(HOTween.To(SpriteHand, 0.3f, new TweenParms().Prop("alpha", 1f)));//手显示
                mMoveHintSeq.Append(HOTween.To(SpriteHand.transform, 0.6f, new TweenParms().Prop("position", desPos)));//手移动到目标位置
                // With needPressUp the hand holds at des for 0.1 s, spawns the tap effect 15 units
                // higher, then lifts by 0.05 * scale and grows to 1.2.
                if (needPressUp)
                {
                    mMoveHintSeq.Append(HOTween.To(SpriteHand.transform, 0.1f, new TweenParms().Prop("position", desPos).OnComplete(delegate()
                        {
                            AddEffectToFinger(new Vector3(0f, 15f, 0));//增加指头特效
                        })));
                    mMoveHintSeq.Append(HOTween.To(SpriteHand.transform, 0.08f, new TweenParms().Prop("position", desPos + new Vector3(0, 0.05f * scale, 0)).Prop("localScale", Vector3.one * 1.2f)));//手放开
                }
                mMoveHintSeq.Append(HOTween.To(SpriteHand, 0.3f, new TweenParms().Prop("alpha", 0.01f)));//然后隐藏
                mMoveHintSeq.loops = -1;
                mMoveHintSeq.PlayForward();
            }, QueryNguiWorldPos(src) + displayOffset, scale);
        });
    }

    public void LaunchGuideClick(GameObject src, Vector3 srcOffset, float scale = 1f)
    {
        // Click hint with no display offset, so the window centers on src.
        LaunchGuideClick(src, srcOffset, Vector3.zero, scale);
    }
    /// <summary>
    /// Window placement works as in the drag hint. The hand starts 0.05 * scale above the target,
    /// fades in, presses down with the tap effect, holds 0.3 s, lifts 0.08 * scale and fades out,
    /// looping forever.
    /// </summary>
    public void LaunchGuideClick(GameObject src, Vector3 srcOffset, Vector3 displayOffset, float scale = 1f)
    {
        Vector3 srcPos = QueryNguiWorldPos(src) + srcOffset;
        ResetState(delegate()
        {
            MoveTo(delegate()
            {
                CenterCollider.enabled = false;
                mMoveHintSeq = new Sequence();
                mMoveHintSeq.Append(HOTween.To(SpriteHand.transform, 0.01f, new TweenParms().Prop("position", srcPos + new Vector3(0, 0.05f * scale, 0))));//手移动到起始坐标
                mMoveHintSeq.Append(HOTween.To(SpriteHand, 0.3f, new TweenParms().Prop("alpha", 1f)));//手显示
                mMoveHintSeq.Append(HOTween.To(SpriteHand.transform, 0.1f, new TweenParms().Prop("position", srcPos).OnComplete(delegate()
                    {
                        AddEffectToFinger();
                    })));//手按下
                mMoveHintSeq.Append(HOTween.To(SpriteHand.transform, 0.3f, new TweenParms().Prop("position", srcPos)));//手不动
                mMoveHintSeq.Append(HOTween.To(SpriteHand.transform, 0.1f, new TweenParms().Prop("position", srcPos + new Vector3(0, 0.08f * scale, 0))));//手放开
                mMoveHintSeq.Append(HOTween.To(SpriteHand, 0.3f, new TweenParms().Prop("alpha", 0.01f)));//然后隐藏
                mMoveHintSeq.loops = -1;
                mMoveHintSeq.PlayForward();
            }, QueryNguiWorldPos(src) + displayOffset, scale);
        });
    }
}
