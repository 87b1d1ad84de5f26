// Replacement for NGUI (the UI library): the tweeners, which animate their value from -> to over duration each frame while enabled — only the members the game calls.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop }

    public Style style = Style.Once;
    public float duration = 1f;

    private float m_factor;

    /// <summary>
    /// This stub advances by Time.deltaTime and passes the factor on unchanged, while NGUI by
    /// default steps by real time, ignoring the time scale, and shapes the factor with its
    /// animation curve.
    /// </summary>
    private void Update()
    {
        m_factor += duration > 0f ? Time.deltaTime / duration : 1f;
        if (style == Style.Loop)
        {
            if (m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
        }
        else if (m_factor >= 1f)
        {
            m_factor = Mathf.Clamp01(m_factor);
            OnUpdate(m_factor);
            enabled = false;
            return;
        }
        OnUpdate(m_factor);
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        float a = Mathf.Lerp(from, to, factor);
        UIWidget widget = GetComponent<UIWidget>();
        UIPanel panel = GetComponent<UIPanel>();
        if (widget != null) widget.alpha = a;
        else if (panel != null) panel.alpha = a;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.color = Color.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor) { transform.localScale = from * (1f - factor) + to * factor; }
}

public class TweenRotation : UITweener
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;

    protected override void OnUpdate(float factor)
    {
        transform.localRotation = Quaternion.Euler(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor));
    }
}
