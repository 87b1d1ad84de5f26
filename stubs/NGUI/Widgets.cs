// Replacement for NGUI (the UI library): widgets, sprites, labels, panels, the root, anchors and bars — only the members the game calls.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    private Pivot m_pivot = Pivot.Center;
    private int m_width = 100;
    private int m_height = 100;

    public Color color { get; set; } = Color.white;
    public int depth { get; set; }

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public int width { get { return m_width; } set { SetDimensions(Mathf.Max(2, value), m_height); } }
    public int height { get { return m_height; } set { SetDimensions(m_width, Mathf.Max(2, value)); } }

    public void SetDimensions(int w, int h)
    {
        m_width = w;
        m_height = h;
    }

    // Changing the pivot keeps the widget where it is on screen: the transform moves by the difference, as in NGUI.
    public Pivot pivot
    {
        get { return m_pivot; }
        set
        {
            if (m_pivot == value) return;
            Vector3 before = transform.TransformPoint(localBounds.min);
            m_pivot = value;
            Vector3 after = transform.TransformPoint(localBounds.min);
            float z = transform.localPosition.z;
            transform.position = transform.position + new Vector3(before.x - after.x, before.y - after.y, 0f);
            Vector3 pos = transform.localPosition;
            transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), z);
        }
    }

    /// <summary>The widget's rectangle in its own space, placed by the pivot.</summary>
    internal Bounds localBounds
    {
        get
        {
            int p = (int)m_pivot;
            float px = p % 3 * 0.5f, py = 1f - p / 3 * 0.5f;
            return new Bounds(new Vector3((0.5f - px) * m_width, (0.5f - py) * m_height, 0f), new Vector3(m_width, m_height, 0f));
        }
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        Vector3 ls = transform.localScale;
        transform.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
    }

    // The panel draws its widgets in depth order from its starting render queue: one draw call a depth.
    public UIDrawCall drawCall
    {
        get
        {
            UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
            if (panel == null) return new UIDrawCall { renderQueue = 3000 };
            int below = panel.GetComponentsInChildren<UIWidget>()
                .Where(w => w.depth < depth && NGUITools.FindInParents<UIPanel>(w.gameObject) == panel)
                .Select(w => w.depth).Distinct().Count();
            return new UIDrawCall { renderQueue = panel.startingRenderQueue + below };
        }
    }
}

public class UIDrawCall
{
    public int renderQueue;
}

public class UISprite : UIWidget
{
    private float m_fillAmount = 1f;

    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; }
    public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
    private string m_text = string.Empty;

    public string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
    public int fontSize { get; set; } = 16;
}

// An atlas is art: Resources.Load(path, typeof(UIAtlas)) gives a blank one.
public class UIAtlas : Object { }

public class UIPanel : MonoBehaviour
{
    private float m_alpha = 1f;

    public int startingRenderQueue = 3000;
    public float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }
}

// The root scales its tree so that manualHeight pixels fill the UI camera's view (height 2).
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 1536;

    public float pixelSizeAdjustment { get { return (float)manualHeight / Mathf.Max(2, Screen.height); } }

    private void Awake() { Update(); }

    private void Update()
    {
        float size = 2f / manualHeight;
        transform.localScale = new Vector3(size, size, size);
    }
}

// Puts its object at a side of the screen, plus pixelOffset in screen pixels, as the UI camera sees it; then turns itself off.
public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    private static readonly float[] s_x = { 0f, 0f, 0f, 0.5f, 1f, 1f, 1f, 0.5f, 0.5f };
    private static readonly float[] s_y = { 0f, 0.5f, 1f, 1f, 1f, 0.5f, 0f, 0f, 0.5f };

    public Side side = Side.Center;
    public Vector2 pixelOffset = Vector2.zero;

    private void Update()
    {
        Camera cam = UICamera.mainCamera;
        if (cam == null) cam = Camera.main;
        if (cam == null) return;
        Vector3 v = new Vector3(Mathf.Round(Screen.width * s_x[(int)side] + pixelOffset.x), Mathf.Round(Screen.height * s_y[(int)side] + pixelOffset.y), 0f);
        v.z = cam.WorldToScreenPoint(transform.position).z;
        transform.position = cam.ScreenToWorldPoint(v);
        enabled = false;
    }
}

public class UIProgressBar : MonoBehaviour
{
    private float m_value = 1f;

    public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar { }

public class UIScrollView : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour { }
