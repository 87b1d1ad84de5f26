// Replacement for NGUI (the UI library): NGUITools, adding children, sprites and widget colliders and finding parents — only the members the game calls.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(go, parent);
        return go;
    }

    // A copy of the prefab under parent; a null prefab throws, as Object.Instantiate(null) does in Unity.
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        Attach(go, parent);
        return go;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        string name = typeof(T).Name;
        go.name = name.StartsWith("UI") ? name.Substring(2) : name;
        return go.AddComponent<T>();
    }

    // A child sprite drawn above every widget already under go.
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
        UISprite sprite = AddChild<UISprite>(go);
        sprite.depth = depth + 1;
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    // A BoxCollider covering the widget's rectangle, or, without a widget, the widgets under go.
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        Collider col = go.GetComponent<Collider>();
        BoxCollider box = col as BoxCollider;
        if (box == null)
        {
            if (col != null) Object.Destroy(col);
            box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
        }
        UIWidget widget = go.GetComponent<UIWidget>();
        Bounds b = widget != null ? widget.localBounds : ChildWidgetBounds(go.transform);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    private static void Attach(GameObject go, GameObject parent)
    {
        if (go == null || parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    private static Bounds ChildWidgetBounds(Transform root)
    {
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
        {
            Bounds b = w.localBounds;
            foreach (Vector3 corner in new[] { b.min, b.max, new Vector3(b.min.x, b.max.y), new Vector3(b.max.x, b.min.y) })
            {
                Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(corner));
                min = any ? Vector3.Min(min, p) : p;
                max = any ? Vector3.Max(max, p) : p;
                any = true;
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
