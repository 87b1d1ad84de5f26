// Stand-in for the maker's SDK (WJ/LB library): WJScreenFade, a full-screen fade object: plain, it times the fade and calls back.
using UnityEngine;

public class WJScreenFade : MonoBehaviour
{
    public enum FadeMode
    {
        FadeIn,
        FadeOut
    }

    public delegate void FadeCallback(WJScreenFade fade);

    private FadeCallback m_callback;
    private float m_delay;
    private float m_time;
    private float m_elapsed;
    private bool m_fading;

    public Texture2D FadeTexture { get; private set; }

    public static WJScreenFade ShowScreenFade(FadeMode mode, Color color, Texture2D texture, float delay, float time, float stay, FadeCallback callback, float depth)
    {
        WJScreenFade fade = new GameObject("WJScreenFade").AddComponent<WJScreenFade>();
        fade.FadeTexture = texture;
        fade.Begin(mode, callback, delay + stay, time);
        return fade;
    }

    public static WJScreenFade ShowScreenFade(FadeMode mode, Color color, float time, FadeCallback callback, int depth)
    {
        return ShowScreenFade(mode, color, null, 0f, time, 0f, callback, depth);
    }

    public void ShowScreenFade(FadeMode mode, FadeCallback callback, float time)
    {
        Begin(mode, callback, 0f, time);
    }

    private void Begin(FadeMode mode, FadeCallback callback, float delay, float time)
    {
        Debug.Log("WJScreenFade: " + mode + (FadeTexture != null ? " " + FadeTexture.name : string.Empty) + " over " + time + "s");
        m_callback = callback;
        m_delay = delay;
        m_time = time;
        m_elapsed = 0f;
        m_fading = true;
    }

    private void Update()
    {
        if (!m_fading)
        {
            return;
        }
        m_elapsed += Time.deltaTime;
        if (m_elapsed >= m_delay + m_time)
        {
            m_fading = false;
            if (m_callback != null)
            {
                m_callback(this);
            }
        }
    }

    public void Release()
    {
        Debug.Log("WJScreenFade: released");
        Destroy(gameObject);
    }
}
