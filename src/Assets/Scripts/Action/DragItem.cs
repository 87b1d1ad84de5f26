/*
 * Adds trigger points and a touch response to a draggable object built on DragObject. The trigger
 * points are measured against a target in three ways: screen-space distance, screen-space radius,
 * world-space radius, or a screen-point hit test. For each point, the screen position is computed
 * with the UI camera when the object sits under a UIRoot, and with Camera.main otherwise. On press
 * it can play a sound, swap and fade in a sprite, and slide the object to the finger. On go-back
 * it can swap the sprite again.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

// 可拖动物品
public class DragItem : DragObject {
    /// <summary>
    /// Any one of these points being in range of a target counts as a hit for the whole item.
    /// </summary>
    public List<GameObject> TriggerPoints = new List<GameObject>();
    public string TouchSpriteName = string.Empty;
    public float TouchSpriteAlpha = 1f;
    public string GobackSpriteName = string.Empty;
    public float GobackSpriteAlpha = 1f;
    public string TouchBeginSoundID = string.Empty;
    public bool IsAutoMoveToCenter = false;

    void Start() {
        // An empty list defaults to the object itself plus its direct children; grandchildren are
        // not included.
        if (TriggerPoints.Count == 0) {
            TriggerPoints.Add(gameObject);
            for (int i=0; i<gameObject.transform.childCount; i++) {
                TriggerPoints.Add( gameObject.transform.GetChild(i).gameObject );
            }
        }

        // Start is private, so subclasses add their own start logic by overriding SuperStart.
        SuperStart();
    }
    
    virtual protected void SuperStart() {

    }
    
    /// <summary>
    /// Returns the smallest distance from any trigger point to the target; for example, points 30
    /// and 12 away give 12, and an empty list returns 9999999.
    /// </summary>
    public float CalcDistanceByScreenCoord(GameObject target) {
        float dis = 9999999f;
        for (int i=0; i<TriggerPoints.Count; i++) {
            dis = Mathf.Min(dis, (QueryScreenPos(TriggerPoints[i]) - QueryScreenPos(target)).magnitude);
        }
        
        return dis;
    }
    
    /// <summary>
    /// The test is strictly less than the radius, and it stops at the first point inside; an empty
    /// list gives false.
    /// </summary>
    public bool IsTriggerPointsInCircularRegionByScreenCoord(GameObject target, float detectionRadius) {
        bool isInRegion = false;
        for (int i=0; i<TriggerPoints.Count; i++) {
            if ((QueryScreenPos(TriggerPoints[i]) - QueryScreenPos(target)).magnitude < detectionRadius) {
                isInRegion = true;
                break;
            }
        }
        
        return isInRegion;
    }

    public bool IsTriggerPointsInCircularRegionByWorldCoord(GameObject target, float detectionRadius) {
        bool isInRegion = false;
        for (int i=0; i<TriggerPoints.Count; i++) {
            if ((TriggerPoints[i].transform.position - target.transform.position).magnitude < detectionRadius) {
                isInRegion = true;
                break;
            }
        }
        
        return isInRegion;
    }
    
    public bool IsTriggerPointsHitGameObject(GameObject target) {
        bool isInRegion = false;
        
        // The camera is chosen once from the target and used for every trigger point.
        Camera camera = QueryCamera(target);
        for( int i=0; i<TriggerPoints.Count; i++ ) {
            isInRegion = WJUtils.IsScreenPointHitGameObject( QueryScreenPos( TriggerPoints[i] ), target, camera, true );
            if( isInRegion ) {
                break;
            }
        }
        
        return isInRegion;
    }

    protected Vector3 QueryScreenPos(GameObject go) {
        Vector3 screenPos;
        
        Camera camera = QueryCamera(go);
        screenPos = WJUtils.Pixel2Ngui(camera.WorldToScreenPoint(go.transform.position));
        // The depth is zeroed so that the distances computed from these positions compare only x
        // and y on the screen.
        screenPos.z = 0f;     
        
        return screenPos;
    }

    protected Camera QueryCamera( GameObject go ) {
        return NGUITools.FindInParents<UIRoot>(go.transform) != null ? UICamera.mainCamera : Camera.main;
    }
    
    protected override void OnNotityPress (bool isPressed) {
        if( isPressed ) {
            if( TouchBeginSoundID != string.Empty ) {
                Common.PlaySoundEffect( TouchBeginSoundID );
            }
        }
        else {
        }
        
        // When auto-move is on, the base press handling runs with NoTouchEffect forced on, and the
        // inspector value is restored right after.
        bool prevNoTouchEffect = false;
        if (IsAutoMoveToCenter == true) {
            prevNoTouchEffect = NoTouchEffect;
            NoTouchEffect = true;
        }
        
        base.OnNotityPress (isPressed);
        
        if (IsAutoMoveToCenter == true) {
            NoTouchEffect = prevNoTouchEffect;
        }
        
        if (isPressed == true && TouchSpriteName != string.Empty) {
            UISprite sprite = base.GetComponent<UISprite>();
            if (sprite != null) {
                sprite.spriteName = TouchSpriteName;
                sprite.MakePixelPerfect();
                TweenParms tp = new TweenParms();
                tp.Prop("alpha", TouchSpriteAlpha);
                HOTween.To( sprite, 0.3f, tp); 
            }
        }
        
        if (isPressed == true && IsAutoMoveToCenter == true) {
            TweenParms tp = new TweenParms();
            // The current touch position is converted through the UI camera, so the item slides
            // under the finger over 0.15 s.
            tp.Prop("position", UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos));
            HOTween.To( gameObject.transform, 0.15f, tp);
        }
    }
    
    protected override void OnNotifyGoBack () {
        // The base go-back runs first, and the sprite swap is skipped when no go-back sprite name
        // is set.
        base.OnNotifyGoBack ();
        
        UISprite sprite = base.GetComponent<UISprite>();
        if (sprite != null && GobackSpriteName != string.Empty) {
            sprite.spriteName = GobackSpriteName;
            sprite.MakePixelPerfect();
            TweenParms tp = new TweenParms();
            tp.Prop("alpha", GobackSpriteAlpha);
            HOTween.To( sprite, 0.3f, tp); 
        }
    }
}
