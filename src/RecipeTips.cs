/*
 * Floats a billboard with a progress bar above a guest's mouth and shows caller-supplied content
 * inside it. Append instantiates the prefab, attaches this component and sets Duration to the
 * StayTime from one of two templates, chosen by Common.IsChristmasDay and keyed by the guest's
 * type. Show fades the panel in and parents the content under the "location" box. Hide reverses
 * the tweens and destroys the object. OnUpdate keeps the bar at the guest's StayTime divided by
 * Duration.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// 菜谱提示
/// </summary>
public class RecipeTips : BillBoard
{
    public Guest TargetGuest = null;

    protected UIProgressBar mProgressBar = null;
    protected GameObject mTipsBox = null;
    public float Duration;

    public static RecipeTips Append(Guest target, Vector3 offset )
    {
        RecipeTips rt;
        GameObject go = GameObject.Instantiate(Resources.Load("UI/Common/Prefabs/RecipeTips")) as GameObject;
        // Adding the component to the active instance runs Awake here, so the prefab must contain
        // children named "schedule" and "location" before Show or OnUpdate is used.
        rt = go.AddComponent<RecipeTips>();

        rt.Offset = offset;
        rt.transform.localScale = Vector3.one * 0.0035f;
        rt.Target = target.MouthLocation;
        rt.TargetGuest = target;

        rt.Duration = Common.IsChristmasDay() ? AnimalChirstmasTemplate.Tem(target.Type.ToString()).StayTime : AnimalTemplate.Tem(target.Type.ToString()).StayTime;

        return rt;
    }

    void Awake()
    {
        mProgressBar = WJUtils.FindGameObjectByName(gameObject, "schedule").GetComponent<UIProgressBar>();
        mTipsBox = WJUtils.FindGameObjectByName(gameObject, "location");
    }

    public void Show(GameObject content,float scale)
    {
        // Existing tweens on the panel, box and bar are killed first so a Show or Hide still
        // running on the same targets does not compete with these ones.
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        panel.alpha = 0.01f;
        HOTween.Kill(panel);
        HOTween.Kill(mTipsBox.transform);
        HOTween.Kill(mProgressBar.transform);

        TweenParms tp = new TweenParms();
        tp.Prop("alpha", 1.0f);
        tp.Ease(EaseType.Linear);
        HOTween.To(panel, 0.3f, tp);

        mTipsBox.transform.localScale = Vector3.one * 0.01f;
        tp = new TweenParms();
        tp.Prop("localScale", Vector3.one);
        tp.Ease(EaseType.EaseInOutBack);
        HOTween.To(mTipsBox.transform, 0.3f, tp);

        // The bar starts at twice its size and shrinks to normal while the box grows from 1%,
        // giving both the same 0.3 s eased settle.
        mProgressBar.transform.localScale = Vector3.one * 2;
        tp = new TweenParms();
        tp.Prop("localScale", Vector3.one);
        tp.Ease(EaseType.EaseInOutBack);
        HOTween.To(mProgressBar.transform, 0.3f, tp);

        // The content takes the box's layer, is reset to the box's local origin and rotation, and
        // is sized by the caller's scale.
        content.layer = mTipsBox.layer;
        content.transform.parent = mTipsBox.transform;
        content.transform.localPosition = Vector3.zero;
        content.transform.localRotation = Quaternion.identity;
        content.transform.localScale = Vector3.one * scale;
    }

    public void Hide()
    {
        UIPanel panel = gameObject.GetComponent<UIPanel>();

        HOTween.Kill(panel);
        HOTween.Kill(mTipsBox.transform);
        HOTween.Kill(mProgressBar.transform);

        TweenParms tp = new TweenParms();
        tp.Prop("alpha", 0.01f);
        tp.Ease(EaseType.Linear);
        HOTween.To(panel, 0.3f, tp);

        tp = new TweenParms();
        tp.Prop("localScale", Vector3.one * 0.001f);
        tp.Ease(EaseType.EaseInOutBack);
        // Destroy is delayed a further 0.3 s after the box finishes shrinking, so the object lasts
        // about 0.6 s after Hide.
        tp.OnComplete(()=>{ Destroy(gameObject, 0.3f); });
        HOTween.To(mTipsBox.transform, 0.3f, tp);

        tp = new TweenParms();
        tp.Prop("localScale", Vector3.one * 2);
        tp.Ease(EaseType.EaseInOutBack);
        HOTween.To(mProgressBar.transform, 0.3f, tp);
    }

    protected override void OnUpdate()
    {
        // For example, a StayTime of 3 with a Duration of 12 fills the bar to 0.25.
        mProgressBar.value = TargetGuest.StayTime / Duration;
    }
}
