// Stand-in for the maker's SDK (WJ/LB library): WJAction, the dialog show and hide animations: a short scale tween, then the callback.
using Holoville.HOTween;
using UnityEngine;

public static class WJAction
{
    public enum DialogAnimationType
    {
        Scale,
        ScaleEaseBack
    }

    public delegate void ActionCallback(GameObject go);

    private const float TIME = 0.3f;

    public static void ActionShowDialog(GameObject go, DialogAnimationType type, ActionCallback callback)
    {
        Vector3 scale = go.transform.localScale;
        go.transform.localScale = scale * 0.01f;
        Animate(go, scale, type == DialogAnimationType.ScaleEaseBack ? EaseType.EaseOutBack : EaseType.Linear, callback);
    }

    public static void ActionHideDialog(GameObject go, DialogAnimationType type, ActionCallback callback)
    {
        Animate(go, go.transform.localScale * 0.01f, type == DialogAnimationType.ScaleEaseBack ? EaseType.EaseInOutBack : EaseType.Linear, callback);
    }

    private static void Animate(GameObject go, Vector3 scale, EaseType ease, ActionCallback callback)
    {
        TweenParms parms = new TweenParms().Prop("localScale", scale).Ease(ease).OnComplete(delegate
        {
            if (callback != null)
            {
                callback(go);
            }
        });
        HOTween.To(go.transform, TIME, parms);
    }
}
