// Stand-in for the maker's SDK (WJ/LB library): WJNGUITools, NGUI helpers: fades and tints tween every widget under an object.
using Holoville.HOTween;
using UnityEngine;

public static class WJNGUITools
{
    public static void FadeOutChildren(GameObject go, float time)
    {
        FadeOutChildren(go, time, true, true);
    }

    public static void FadeOutChildren(GameObject go, float time, bool includeSelf, bool includeInactive)
    {
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(includeInactive))
        {
            if (includeSelf || widget.gameObject != go)
            {
                HOTween.To(widget, time, "alpha", 0f);
            }
        }
    }

    public static void TintToChildren(GameObject go, Color color, float time)
    {
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
        {
            HOTween.To(widget, time, "color", color);
        }
    }

    public static UIRoot GetActiveUIRoot()
    {
        foreach (UIRoot root in Object.FindObjectsOfType<UIRoot>())
        {
            return root;
        }
        return null;
    }

    public static GameObject GetActiveUIRootGameObject()
    {
        UIRoot root = GetActiveUIRoot();
        return root != null ? root.gameObject : null;
    }

    public static void ScrollViewAutoScroll(UIScrollView view, int count, float time) { }
}
