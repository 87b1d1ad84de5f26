// Stand-in for the maker's SDK (WJ/LB library): WJApplication, the application object kept across level loads.
using UnityEngine;

public class WJApplication : MonoBehaviour
{
    public enum MoreGameEvent
    {
        Show,
        Selected,
        Close
    }

    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    protected virtual void Start()
    {
        OnApplicationStart();
    }

    protected virtual void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            OnApplicationDidEnterBackground();
        }
        else
        {
            OnApplicationWillEnterForeground();
        }
    }

    public virtual void OnApplicationStart() { }
    public virtual void OnApplicationWillEnterForeground() { }
    public virtual void OnApplicationDidEnterBackground() { }
    public virtual void OnMoreGameEvent(MoreGameEvent e) { }
}
