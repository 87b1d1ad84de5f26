/*
 * Batches redraw work per frame: Dirty or IsDirty marks the object, and Update runs the
 * overridable Refresh once and clears the flag, which starts set so the first frame refreshes.
 */
using UnityEngine;

public class DirtyObject : MonoBehaviour {

    protected bool mIsDirty = true;

    public bool IsDirty
    {
        get
        {
            return mIsDirty;
        }
        set
        {
            mIsDirty = value;
        }
    }

    public void Dirty()
    {
        IsDirty = true;
    }

    protected virtual void Refresh()
    {
    }

    void Update ()
    {
        if(mIsDirty)
        {
            Refresh();
            mIsDirty = false;
        }
    }

}
