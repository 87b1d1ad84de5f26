// Stand-in for the maker's SDK (WJ/LB library): the camera pan and zoom control, the photo viewer and the popup menu: plain.
using UnityEngine;

public class WJMoveZoomScreen : MonoBehaviour
{
    public bool MoveEnabled;
    public bool ZoomEnabled;
}

public class Snapshot : MonoBehaviour
{
    public delegate void SnapshotDelegate();

    public event SnapshotDelegate OnClickClose;

    public Texture2D Photo { get; private set; }

    public void ShowSnapshot(Texture2D texture)
    {
        Debug.Log("Snapshot: showing a photo");
        Photo = texture;
    }

    /// <summary>The viewer's close button.</summary>
    public void Close()
    {
        Photo = null;
        if (OnClickClose != null)
        {
            OnClickClose();
        }
    }
}

public static class LBSnapshot
{
    /// <summary>The photo viewer in the scene.</summary>
    public static Snapshot Current
    {
        get { return Object.FindObjectOfType<Snapshot>(); }
    }
}

public class LBPopupMenu : MonoBehaviour
{
    public delegate void MenuDelegate();

    private static LBPopupMenu s_current;

    public event MenuDelegate OnOpenMenu;
    public event MenuDelegate OnCloseMenu;

    public UIAtlas ButtonAtlas;
    public int ButtonDepth = 100;

    public static LBPopupMenu Current
    {
        get { return s_current ? s_current : (s_current = new GameObject("LBPopupMenu").AddComponent<LBPopupMenu>()); }
    }

    public void RemoveButton(string name)
    {
        GameObject button = WJUtils.FindGameObjectByNameInAllChildren(gameObject, name);
        if (button != null)
        {
            Destroy(button);
        }
    }

    public void OpenMenu()
    {
        if (OnOpenMenu != null)
        {
            OnOpenMenu();
        }
    }

    public void CloseMenu(bool animated)
    {
        if (OnCloseMenu != null)
        {
            OnCloseMenu();
        }
    }
}
