/*
 * Makes an NGUI widget or a 3D mesh draggable by one touch at a time and, by default, returns it
 * to its pose when released. NGUI sends OnPress, OnDragStart, OnDrag and OnDragEnd: the first
 * press claims the touch, saves the local pose and raises widget depth. Drags either move the
 * object at once or feed an offset that Update eases toward. Release runs GoBack, a HOTween tween
 * to the saved pose whose completion restores depth and reopens dragging. Widgets move by scaled
 * screen deltas, meshes by ray hits on objects named DragObjectCollider.
 */
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class DragObject : MonoBehaviour
{
    /// <summary>
    /// Set to skip the press tween from DoTouchToolEffect.
    /// </summary>
    public bool NoTouchEffect;
    /// <summary>
    /// These are relative offsets that the press tween adds to local position, scale and rotation.
    /// </summary>
    public Vector3 TouchEffectPositionBy = new Vector3(0.0f, 20f, 0.0f);
    public Vector3 TouchEffectScaleBy = new Vector3(0.1f, 0.1f, 0.0f);
    public Vector3 TouchEffectRotationBy = new Vector3(0.0f, 0.0f, 15f);
    public EaseType TouchEffectEaseType;
    /// <summary>
    /// Seconds used by GoBack and by RemoveSelf's fade and destroy; the press tween takes half, so
    /// 0.3 gives 0.15 s.
    /// </summary>
    public float EffectDuration = 0.3f;
    public int Tag;
    /// <summary>
    /// Depth added to every UIWidget in this hierarchy on press, and taken off again when a return
    /// tween completes.
    /// </summary>
    public int TouchIncreaseZorder = 1;
    /// <summary>
    /// This pose is captured at press and is what GoBack tweens back to; mStatrScale holds the
    /// saved scale.
    /// </summary>
    protected Vector3 mStartPos;
    protected Quaternion mStartRotation;
    protected Vector3 mStatrScale;
    public  bool CanDragMove = true;
    /// <summary>
    /// NGUI touch ID that owns the object; Int32.MinValue means no owner, and drag events from any
    /// other touch are ignored.
    /// </summary>
    protected int mTouchID;
    /// <summary>
    /// False while a GoBack tween runs; drags and drag ends are refused until OnToolGoback sets it
    /// again.
    /// </summary>
    protected bool mIsGobackEnd;
    /// <summary>
    /// Last ray hit on a DragObjectCollider surface, used as the reference point for 3D drags.
    /// </summary>
    protected Vector3 mDrag3DObjectLastPosInWorld = Vector3.zero;
    /// <summary>
    /// Camera-to-object distance divided by camera-to-hit distance; hit motion is multiplied by it
    /// so the object keeps up with the finger at its own depth.
    /// </summary>
    protected float mScaleFactor = 0;
    /// <summary>
    /// mCanFollowed holds only between drag start and drag end, a press or GoBack; mIsFollowed is
    /// set by EnableFollow. Update moves the object only when both are true.
    /// </summary>
    protected bool mCanFollowed = false;
    protected bool mIsFollowed = false;
    /// <summary>
    /// Share of the remaining follow offset applied each frame; it grows by mFollowFactorIncrement
    /// per second, capped at 1.
    /// </summary>
    protected float mFollowFactor = 0.1f;
    protected float mFollowFactorIncrement = 0;
    protected Vector3 mFollowOffset = new Vector3(0, 0, 0);

    /// <summary>
    /// A true return from an OnTouchBegin, OnMoving or OnTouchEnd handler suppresses the default
    /// touch effect, move or return. With several handlers, only the last one's result counts. The
    /// other events' results are ignored.
    /// </summary>
    public event EventTouchBegin OnTouchBegin;
    public event EventTouchEnd OnTouchEnd;
    public event EventMoveBegin OnMoveBegin;
    public event EventMoveEnd OnMoveEnd;
    public event EventMoving OnMoving;
    public event EventGoBack OnGoBack;
    public event EventClick OnClick;

    public delegate bool EventTouchBegin(DragObject sender);
    public delegate bool EventTouchEnd(DragObject sender);
    public delegate bool EventMoveBegin(DragObject sender);
    public delegate bool EventMoveEnd(DragObject sender);
    public delegate bool EventMoving(DragObject sender, Vector2 delta);
    public delegate bool EventGoBack(DragObject sender);
    public delegate bool EventClick(DragObject sender);

    public Vector3 StartPos
    {
        get
        {
            return mStartPos;
        }
        set
        {
            mStartPos = value;
        }
    }

    public Quaternion StartRotation
    {
        get
        {
            return mStartRotation;
        }
        set
        {
            mStartRotation = value;
        }
    }

    public Vector3 StatrScale
    {
        get
        {
            return mStatrScale;
        }
        set
        {
            mStatrScale = value;
        }
    }

    private void Awake()
    {
        mIsGobackEnd = true;
        mTouchID = Int32.MinValue;

        mStartPos = new Vector3(0, 0, 0);
        mStartRotation = new Quaternion(0, 0, 0, 0);
        mStatrScale = new Vector3(1, 1, 1);

        //if widget drag
        if (NGUITools.FindInParents<UIRoot>(transform.parent) != null)
        {
            // NGUI and the raycasts need a collider to see touches: widgets under a UIRoot get a
            // widget-sized collider, other objects a trigger MeshCollider, unless one already
            // exists.
            if (gameObject.GetComponent<Collider>() == null)
            {
                NGUITools.AddWidgetCollider(gameObject);
            }
        }
        else//mesh drag
        {
            if (gameObject.GetComponent<Collider>() == null)
            {
                MeshCollider coll = gameObject.AddComponent<MeshCollider>();
                coll.isTrigger = true;
            }
        }

        // Awake is private, so subclasses hook in through SuperAwake, which runs after the
        // collider is in place.
        SuperAwake();
    }

    protected virtual void SuperAwake()
    {

    }

    private void Update()
    {
        // Each frame this moves by the factor's share of the offset and keeps the rest. With
        // offset (100,0,0) and factor 0.1, frames move 10, then 9, then 8.1. Widgets move in local
        // space, meshes in world space.
        if (mCanFollowed && mIsFollowed)
        {
            UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(transform.parent);
            mFollowFactor = Mathf.Min(1, mFollowFactor + mFollowFactorIncrement * Time.deltaTime);
            Vector3 value = mFollowOffset * mFollowFactor;
            mFollowOffset -= value;
            if (uiRoot != null)
            {
                transform.localPosition += value;
            }
            else
            {
                transform.position += value;
            }
        }
    }


    //回调
    protected void OnToolGoback()
    {
        // Runs when the GoBack tween completes: undoes the depth raised at press, reopens
        // dragging, then raises OnGoBack.
        IncreaseZorder(gameObject, false);
        mIsGobackEnd = true;
        OnNotifyGoBack();
    }
    private void OnPress(bool isPressed)
    {
        // A disabled object gives up the touch so NGUI stops routing it here.
        if (!enabled)
        {
            RemoveEventFocus();
            return;
        }

        // Only a press with no current owner claims the object. Finishing and killing running
        // tweens first makes the saved pose the settled one, not a mid-tween frame.
        if ((mTouchID == Int32.MinValue) && isPressed)
        {
            mTouchID = UICamera.currentTouchID;
            HOTween.Complete(gameObject.transform);
            HOTween.Kill(gameObject.transform);
            SaveCurrentTransform();
            IncreaseZorder(gameObject, true);
            OnNotityPress(isPressed);
        }
        else if ((mTouchID == UICamera.currentTouchID) && !isPressed)
        {
            // This is a release by the owning touch. It finishes tweens, frees the touch, then
            // runs the release and click handling.
            HOTween.Complete(gameObject.transform);
            HOTween.Kill(gameObject.transform);

            mTouchID = Int32.MinValue;
            OnNotityPress(isPressed);

            // Runs on every release by the owner, even after a drag; OnNotifyClick raises OnClick
            // only if the touch ends over the object.
            OnNotifyClick();
        }
    }

    private void OnDragStart()
    {
        if(mTouchID != UICamera.currentTouchID)
        {
            return;
        }
        if (!enabled)
        {
            RemoveEventFocus();
            return;
        }
        // A drag can start only when no return tween is running; starting one enables following.
        if (mIsGobackEnd)
        {
            HOTween.Complete(gameObject.transform);
            HOTween.Kill(gameObject.transform);
            mCanFollowed = true;
            OnNotifyDragStart();
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (mTouchID != UICamera.currentTouchID)
        {
            return;
        }
        if (!enabled || !mIsGobackEnd)
        {
            RemoveEventFocus();
            return;
        }
        UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(transform.parent);
        // For widgets, the owning UIRoot's pixelSizeAdjustment scales the delta into local units.
        if (uiRoot != null)
        {
            OnNotifyDrag(delta * uiRoot.pixelSizeAdjustment);
        }
        else
        {
            // Meshes have no UIRoot parent, so the root above the UI camera scales the delta. With
            // is2D false, the move itself comes from a raycast and the delta only reaches OnMoving
            // handlers.
            uiRoot = NGUITools.FindInParents<UIRoot>(UICamera.mainCamera.gameObject);
            OnNotifyDrag(delta * uiRoot.pixelSizeAdjustment, false);
        }
    }

    private void OnDragEnd()
    {
        if (mTouchID != UICamera.currentTouchID)
        {
            return;
        }
        if (!enabled || !mIsGobackEnd)
        {
            RemoveEventFocus();
            return;
        }

        OnNotifyDragEnd();
        mCanFollowed = false;
    }

    protected virtual void OnNotityPress(bool isPressed)
    {
        if (isPressed)
        {
            // Any previous follow state is dropped at each new press.
            mCanFollowed = false;
            mFollowOffset = Vector3.zero;

            //提示按压效果
            if(OnTouchBegin == null || !OnTouchBegin(this))
            {
                if(!NoTouchEffect)
                {
                    DoTouchToolEffect();
                }
            }

            // For meshes this records the first hit and the scale factor. If the object is 10
            // units from the camera and the hit is 5 away, the factor is 2, so 1 unit of hit
            // motion moves the object 2. With no hit, the factor stays 0 and 3D moves do nothing
            // until OnNotifyDragStart finds a hit.
            if (NGUITools.FindInParents<UIRoot>(transform.parent) == null)
            {
                bool isHit;
                mDrag3DObjectLastPosInWorld = CalculateTouchPointInWorld(out isHit);
                mScaleFactor = 0;
                if (isHit)
                {
                    GameObject cameraGo = Camera.main.gameObject;
                    Vector3 campos = cameraGo.transform.position;
                    mScaleFactor = (gameObject.transform.position - campos).magnitude / (campos - mDrag3DObjectLastPosInWorld).magnitude;
                }
            }
        }
        else
        {
            //触发的效果
            if(OnTouchEnd == null || !OnTouchEnd(this))
            {
                // Returns the object to the pose saved at press; a handler returning true leaves
                // it where it was dropped.
                GoBack();
            }
        }
    }

    protected virtual void OnNotifyDragStart()
    {
        if (OnMoveBegin != null)
        {
            OnMoveBegin(this);
        }

        // Recomputes the scale factor from the current hit but keeps the reference point recorded
        // at press.
        if (NGUITools.FindInParents<UIRoot>(transform.parent) == null)
        {
            bool isHit;
            Vector3 touchPoint = CalculateTouchPointInWorld(out isHit);
            mScaleFactor = 0;
            if (isHit)
            {
                GameObject cameraGo = Camera.main.gameObject;
                Vector3 campos = cameraGo.transform.position;
                mScaleFactor = (gameObject.transform.position - campos).magnitude / (campos - touchPoint).magnitude;
            }
        }
    }

    protected virtual void OnNotifyDrag(Vector2 delta, bool is2D = true)
    {
        if (OnMoving == null || !OnMoving(this, delta))
        {
            // Without a handler taking over, CanDragMove false blocks any move.
            if(!CanDragMove)
            {
                return;
            }

            // While following, the motion is banked in mFollowOffset for Update to ease in;
            // otherwise it is applied at once.
            if (mIsFollowed)
            {
                if (is2D)
                {
                    mFollowOffset += (Vector3)delta;
                }
                else
                {
                    bool isHit;
                    Vector3 point = CalculateTouchPointInWorld(out isHit);
                    if (isHit)
                    {
                        // The hit's travel is scaled and the reference point is advanced, so each
                        // call adds only the new motion.
                        mFollowOffset += (point - mDrag3DObjectLastPosInWorld) * mScaleFactor;
                        mDrag3DObjectLastPosInWorld = point;
                    }
                }
            }
            else
            {
                if (is2D)
                {
                    transform.localPosition += (Vector3)delta;
                }
                else
                {
                    bool isHit;
                    Vector3 point = CalculateTouchPointInWorld(out isHit);
                    if (isHit)
                    {
                        transform.position += (point - mDrag3DObjectLastPosInWorld) * mScaleFactor;
                        mDrag3DObjectLastPosInWorld = point;
                    }
                }
            }
        }
    }

    protected virtual void OnNotifyDragEnd()
    {
        if (OnMoveEnd != null)
        {
            OnMoveEnd(this);
        }
    }

    protected virtual void OnNotifyClick()
    {
        UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(transform.parent);
        // The hit test uses the camera that draws the object: the NGUI camera for widgets,
        // Camera.main for meshes.
        if (uiRoot != null)
        {
            if (!WJUtils.IsScreenPointHitGameObject(UICamera.currentTouch.pos, gameObject, UICamera.mainCamera))
            {
                return;
            }
        }
        else
        {
            if (!WJUtils.IsScreenPointHitGameObject(UICamera.currentTouch.pos, gameObject, Camera.main))
            {
                return;
            }
        }

        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    protected virtual void OnNotifyGoBack()
    {
        if (OnGoBack != null)
        {
            OnGoBack(this);
        }
    }

    public void GoBack(bool isRemoveEf = true)
    {
        // Uses EffectDuration and no delay.
        GoBack(EffectDuration, 0, isRemoveEf);
    }

    public void GoBack(float duration, float delay, bool isRemoveEf = true)
    {
        // Stops following and replaces any running tween with one back to the saved local pose.
        // Dragging stays closed until completion calls OnToolGoback.
        mCanFollowed = false;
        TweenParms tweenParms = new TweenParms();
        tweenParms.Prop("localPosition", this.mStartPos);
        tweenParms.Prop("localRotation", this.mStartRotation);
        tweenParms.Prop("localScale", this.mStatrScale);
        tweenParms.OnComplete(OnToolGoback);
        tweenParms.Delay(delay);

        // Finishing and killing existing tweens first keeps the press tween from fighting the
        // return.
        HOTween.Complete(gameObject.transform);
        HOTween.Kill(gameObject.transform);
        HOTween.To(gameObject.transform, duration, tweenParms);
        mIsGobackEnd = false;
        if (isRemoveEf)
        {
            // Dropping the touch keeps the rest of this gesture from reaching the object.
            RemoveEventFocus();
        }
    }

    public void RemoveSelf()
    {
        // Disabled, the component ignores NGUI events while the children fade. The object is
        // destroyed once EffectDuration has passed.
        RemoveEventFocus();

        enabled = false;

        WJNGUITools.FadeOutChildren(gameObject, EffectDuration);

        Destroy(gameObject, EffectDuration);
    }

    public void RemoveEventFocus()
    {
        // Frees ownership and detaches NGUI's current touch from this object by clearing its
        // pressed and dragged targets and its drag flag.
        mTouchID = Int32.MinValue;
        if (UICamera.currentTouch != null)
        {
            UICamera.currentTouch.dragStarted = false;
            UICamera.currentTouch.pressed = null;
            UICamera.currentTouch.dragged = null;
        }
    }

    public void IncrementFollowOffset(Vector3 offset)
    {
        // The follow API works as a set. EnableFollow switches drags to eased moves with a start
        // factor and per-second growth, and IncrementFollowOffset adds extra travel. DisableFollow
        // goes back to direct moves and, by default, discards any unapplied offset.
        mFollowOffset += offset;
    }

    public void EnableFollow(float followFactor = 0.1f, float followFactorIncrement = 0)
    {
        mIsFollowed = true;
        mFollowFactor = followFactor;
        mFollowFactorIncrement = followFactorIncrement;
    }

    public bool IsFollowing()
    {
        return mIsFollowed;
    }

    public void DisableFollow(bool clearOffset = true)
    {
        mIsFollowed = false;
        if (clearOffset)
        {
            mFollowOffset = Vector3.zero;
        }
    }

    public void SaveCurrentTransform()
    {
        // Called on press; these values are the target of GoBack.
        mStartPos = gameObject.transform.localPosition;
        mStartRotation = gameObject.transform.localRotation;
        mStatrScale = gameObject.transform.localScale;
    }

    public void IncreaseZorder(GameObject go, bool isPositive)
    {
        // Recurses through every descendant, moving each UIWidget's depth up on press or down on
        // return. With TouchIncreaseZorder 1, depths 5 and 6 become 6 and 7.
        UIWidget widget = go.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.depth += isPositive ? TouchIncreaseZorder : -TouchIncreaseZorder;
        }

        for (int i = 0; i < go.transform.childCount; i++)
        {
            IncreaseZorder(go.transform.GetChild(i).gameObject, isPositive);
        }
    }

    public bool IsGoback()
    {
        return mIsGobackEnd;
    }

    public Vector3 CalcHitPosInWorld()
    {
        // Returns the nearest collider hit of any object under the current touch, or the zero
        // vector if nothing is hit. It casts from Camera.main for meshes and from the NGUI camera
        // for widgets.
        Camera camera;
        Vector3 hitPoint = Vector3.zero;
        RaycastHit hit;
        if (NGUITools.FindInParents<UIRoot>(transform.parent) == null)
        {
            camera = Camera.main;
        }
        else
        {
            camera = UICamera.mainCamera;
        }

        Ray ray = camera.ScreenPointToRay(UICamera.currentTouch.pos);
        if (Physics.Raycast(ray, out hit))
        {
            hitPoint = hit.point;
        }

        return hitPoint;
    }

    protected void DoTouchToolEffect()
    {
        // With the third argument true the tween is relative: it adds the TouchEffect offsets to
        // the current local pose over half of EffectDuration.
        TweenParms tweenParms = new TweenParms();
        tweenParms.Prop("localPosition", TouchEffectPositionBy, true);
        tweenParms.Prop("localRotation", TouchEffectRotationBy, true);
        tweenParms.Prop("localScale", TouchEffectScaleBy, true);
        tweenParms.Ease(TouchEffectEaseType);

        HOTween.To(gameObject.transform, EffectDuration / 2.0f, tweenParms);
    }

    protected Vector3 CalculateTouchPointInWorld(out bool isHit)
    {
        Vector3 hitPoint = Vector3.zero;
        RaycastHit[] hitInfos;
        // Casts through every collider under the touch from Camera.main. It keeps the hit nearest
        // the camera among objects named DragObjectCollider other than this one; with no such hit,
        // isHit stays false and the result is zero.
        var ray = Camera.main.ScreenPointToRay(UICamera.currentTouch.pos);
        hitInfos = Physics.RaycastAll(ray);
        isHit = false;
        for (int i = 0; i < hitInfos.Length; i++)
        {
            var info = hitInfos[i];
            if ((info.transform.gameObject != gameObject) && (info.transform.gameObject.name == "DragObjectCollider"))
            {
                // Draws the ray in the Scene view for one second.
                Debug.DrawLine(ray.origin, info.point, Color.blue, 1.0f);

                // The first match is taken as it is; later matches replace it only if they are
                // closer to the camera.
                if (isHit)
                {
                    if ((Camera.main.transform.position - info.point).magnitude < (Camera.main.transform.position - hitPoint).magnitude)
                    {
                        hitPoint = info.point;
                    }
                }
                else
                {
                    hitPoint = info.point;
                }
                isHit = true;
            }
        }

        return hitPoint;
    }
}
