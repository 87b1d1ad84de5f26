/*
 * Base behaviour for an animated character that wraps an Entity, runs a StagePerformer state
 * machine each frame and walks along paths with HOTween. Assigning MainEntity parents the model,
 * wires touch events through a DragObject and finds the mouth, hand, hat and glasses attachment
 * points. CurrentState plays the matching animation, and animation-completed events feed back into
 * it to loop or end clips. Roaming reserves one free tile of Pbase's unobstructed paths at a time,
 * then moves there via Pbase's pathfinding, one tweened waypoint after another. Subclasses
 * register stages in SuperAwake and react to touches and animations through the virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Player : MonoBehaviour {
    /// <summary>
    /// Speeds are in world units per second and divide a leg's length to give its tween duration.
    /// </summary>
    protected const float mWalkSpeed = 2f;
    protected const float mRunSpeed = 4f;

    public delegate void EventMoveCompleted();
    protected EventMoveCompleted mMoveCompleted;
    public GameObject MouthLocation { get; set; }
    public GameObject HandLocation { get; set; }
    public GameObject HatLocation { get; set; }
    public GameObject GlassLocation { get; set; }
    protected Entity mMainEntity;
    protected PlayerState mState = PlayerState.None;
    protected StagePerformer mPerformer = null;
    protected bool mIsPause = false;
    public PBase Pbase;
    /// <summary>
    /// A value of -1 means no tile is reserved.
    /// </summary>
    protected int mLastRoamTileIndex = -1;
    public EntityType Type;
    /// <summary>
    /// This is the number of seconds left on the map; Tick counts it down while not paused and
    /// clamps it at 0.
    /// </summary>
    public float StayTime = 10f;
    /// <summary>
    /// mMoveV3s holds the current waypoints, and mMoveIndex is the next one Move will tween toward.
    /// </summary>
    protected Vector3[] mMoveV3s;
    protected int mMoveIndex = 0;

    // 玩家扮演的角色
    public Entity MainEntity
    {
        get { return mMainEntity; }
        set {
            mMainEntity = value;

            DragObject dragObject = mMainEntity.gameObject.AddComponent<DragObject>();
            mMainEntity.transform.parent = gameObject.transform;
            mMainEntity.transform.localPosition = Vector3.zero;
            // The model is turned 180 degrees around Y relative to the Player object.
            mMainEntity.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            mMainEntity.transform.localScale = Vector3.one;

            // The DragObject only delivers touch events; the model itself cannot be dragged.
            dragObject.CanDragMove = false;
            dragObject.NoTouchEffect = true;
            dragObject.OnTouchBegin += new DragObject.EventTouchBegin(OnTouchMeBegin);
            dragObject.OnTouchEnd += new DragObject.EventTouchEnd(OnTouchMeEnd);

            MouthLocation = WJUtils.FindGameObjectByNameInAllChildren(MainEntity.gameObject, "mouth_bd");
            HandLocation = WJUtils.FindGameObjectByNameInAllChildren(MainEntity.gameObject, "hand_bd");
            HatLocation = WJUtils.FindGameObjectByNameInAllChildren(MainEntity.gameObject, "hat_bd");
            GlassLocation = WJUtils.FindGameObjectByNameInAllChildren(MainEntity.gameObject, "glasses_bd");

            mMainEntity.OnAnimationCompletedWithName += new Entity.AnimationCompletedWithName(OnNotifyAnimationCompleted);
        }
    }

    public PlayerState CurrentState {
        get { return mState; }
        set {
            // Assigning the current state does nothing, so replaying the same animation needs None
            // first and then the state again.
            if (value != mState) {
                // None records the state without playing anything, but observers are still
                // notified with "None".
                if (value != PlayerState.None) {
                    mMainEntity.PlayAnimation(value.ToString(), 0.2f, 0.8f);
                }
                mState = value;
                OnNotifyPlayAnimation(value.ToString(), Type);
            }
        }

    }
    protected virtual void OnNotifyPlayAnimation(string animationName, EntityType type) {
    }

    public bool IsPause {
        get { return mIsPause; }
        set {
            // The performer is only paused or resumed on an actual change, and it must already
            // exist, which SuperAwake ensures.
            if (mIsPause != value) {
                mIsPause = value;

                if (mIsPause == true) {
                    mPerformer.Pause();
                }
                else {
                    mPerformer.Resume();
                }
            }
        }
    }

    /// <summary>
    /// Subclasses call this base first, then register their stages on the new performer.
    /// </summary>
    virtual protected void SuperAwake() {
        MouthLocation = null;
        mPerformer = new StagePerformer();
        IsPause = false;
    }

    virtual protected void SuperStart() {

    }

    private void Awake() {
        SuperAwake();
    }

    private void Start() {
        SuperStart();
    }

    private void Update() {
        Tick();
    }

    public void RefreshDress() {
        if (MainEntity != null) {
            AnimalTemplate animalTem = AnimalTemplate.Tem( Type.ToString() );
            // The clothes, glasses and hat lists are colon-separated and come from the Christmas
            // template on Christmas day, otherwise from the regular one.
            AnimalChirstmasTemplate animalChristmasTem = AnimalChirstmasTemplate.Tem( Type.ToString() );

            // 移除所有的衣服
            string[] clothPartNames = Common.IsChristmasDay() ? animalChristmasTem.Clothes.Split( ':' ) : animalTem.Clothes.Split( ':' );
            GameObject clothLocation;
            
            // The loop hides CH_Clothes_00 through CH_Clothes_04 before one outfit is switched
            // back on.
            for( int i=0; i<5; i++ ) {
                clothLocation = WJUtils.FindGameObjectByNameInAllChildren( MainEntity.gameObject, "CH_Clothes_0" + i );
                if( clothLocation != null ) {
                    clothLocation.SetActive( false );
                }
            }

            // 自动穿上随机一件衣服
            string clothPartName = clothPartNames[ Random.Range(0, clothPartNames.Length) ];
            WJUtils.FindGameObjectByNameInAllChildren( MainEntity.gameObject, clothPartName ).SetActive( true );
            
            // 自动戴上随机一个眼镜
            string[] glassesPartNames = Common.IsChristmasDay() ? animalChristmasTem.Glasses.Split( ':' ) : animalTem.Glasses.Split( ':' );
            // An empty list splits into a single empty string, which this guard treats as no
            // glasses.
            if( glassesPartNames.Length > 0 &&glassesPartNames[0] != string.Empty ) {
                string glassesPartName = glassesPartNames[ Random.Range(0, glassesPartNames.Length) ];
                if( glassesPartName != string.Empty ) {
                    // The chosen entry is appended to the prefab path; for example, entry "2"
                    // loads Entity/Prefab/CH_Glasses_02, which is placed at the glasses point on
                    // that point's layer.
                    UnityEngine.Object obj = Resources.Load( "Entity/Prefab/CH_Glasses_0" + glassesPartName );
                    GameObject go = Instantiate( obj ) as GameObject;
                    go.transform.parent = GlassLocation.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    go.layer = GlassLocation.layer;
                }
            }
            
            // 自动戴上随机一个帽子
            string[] hatPartNames = Common.IsChristmasDay() ? animalChristmasTem.Hat.Split( ':' ) : animalTem.Hat.Split( ':' );
            if( hatPartNames.Length > 0 && hatPartNames[0] != string.Empty ) {
                string hatPartName = hatPartNames[ Random.Range(0, hatPartNames.Length) ];
                if( hatPartName != string.Empty ) {
                    // The hat prefab is attached the same way as the glasses, under HatLocation.
                    UnityEngine.Object obj = Resources.Load( "Entity/Prefab/CH_Hat_0" + hatPartName );
                    GameObject go = Instantiate( obj ) as GameObject;
                    go.transform.parent = HatLocation.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    go.layer = HatLocation.layer;
                }
            }
        }
    }
    virtual public void Enter() {

    }

    virtual public void Leave() {
        // This releases the reserved roam tile so other characters can pick it.
        UnOccupyTile(mLastRoamTileIndex);
        mLastRoamTileIndex = -1;
    }

    public void SetNextStage(string nextStage) {
        mPerformer.SetNextStage(nextStage);
    }

    public void Roam( EventMoveCompleted completed, bool isrun = false ) {
        // The new tile is picked while the old one is still marked occupied, so the character
        // never re-picks its current tile; the old one is freed afterward.
        int oldIndex = mLastRoamTileIndex;
        mLastRoamTileIndex = RndRoamTileIndex();

        UnOccupyTile(oldIndex);

        if (mLastRoamTileIndex != -1) {
            OccupyTile(mLastRoamTileIndex);
            if (isrun) {
                RunTo(Pbase.CurPathFinding.GetTiles()[mLastRoamTileIndex].PosInWorld, completed);
            }
            else {
                WalkTo(Pbase.CurPathFinding.GetTiles()[mLastRoamTileIndex].PosInWorld, completed);
            }
        }
        else {
            // When no free tile exists, the callback fires at once and the character does not
            // move.
            completed();
        }
    }

    public void RunTo( Vector3 dest, EventMoveCompleted completed) {
        MoveTo(dest, completed, true);
    }

    public void WalkTo(Vector3 dest, EventMoveCompleted completed) {
        MoveTo(dest, completed, false);
    }

    /// <summary>
    /// The character moves in a straight line to dest as a single waypoint, without pathfinding.
    /// </summary>
    public void ForceMoveTo(Vector3 dest, EventMoveCompleted completed, bool isRun) {
        if (isRun) {
            CurrentState = PlayerState.Run;
        }
        else {
            CurrentState = PlayerState.Walk;
        }
        // Killing transform tweens stops any earlier move chain, so its OnComplete callback cannot
        // continue.
        HOTween.Kill(gameObject.transform);

        mMoveV3s = new Vector3[1];
        mMoveV3s[0] = dest;
        mMoveIndex = 0;
        if (mMoveV3s.Length > 0) {
            mMoveCompleted = completed;
            Move(isRun);
        }
        else {
            completed();
        }
    }

    virtual protected bool OnTouchMeBegin(DragObject sender) {
        return false;
    }

    virtual protected bool OnTouchMeEnd(DragObject sender) {
        return false;
    }
    
    /// <summary>
    /// A finished base "Idle" plays a random variant from Idle_01 to Idle_03, since Random.Range(1,
    /// 4) yields 1 to 3; a finished variant goes back to Idle through None so the setter plays it
    /// again.
    /// </summary>
    protected void OnNotifyAnimationCompleted(string name, Entity sender) {
        if (name.StartsWith("Idle")) {
            if (name == "Idle") {
                string anim = "Idle_0" + Random.Range(1, 4);
                mMainEntity.PlayAnimation(anim, 0.1f, 0.9f);
                OnNotifyPlayAnimation(anim, Type);
            }
            else {
                CurrentState = PlayerState.None;
                CurrentState = PlayerState.Idle;
            }
        }
        else {
            // One-shot clips end by setting the state to None, which stages poll to detect
            // completion; any other clip, such as Walk or Run, is replayed to loop it.
            if (name == "Pay" || name == "Angry" || name == "Eat" || name == "Jump") {
                CurrentState = PlayerState.None;
            }
            else {
                mMainEntity.PlayAnimation(name, 0.2f, 0.8f);
                OnNotifyPlayAnimation(name, Type);
            }
        }
    }
    
    /// <summary>
    /// The method collects the indices of every unoccupied unobstructed tile and picks one at
    /// random; it returns -1 when all are taken.
    /// </summary>
    protected int RndRoamTileIndex() {
        int roamTileIndex = -1;
        List<int> rndCandicates = new List<int>();
        for (int i=0; i<Pbase.UnobstructedPaths.Count; i++) {
            if (Pbase.UnobstructedPaths[i].IsOccupied == false) {
                rndCandicates.Add(Pbase.UnobstructedPaths[i].Index);
            }
        }
        if (rndCandicates.Count > 0) {
            roamTileIndex = rndCandicates[Random.Range(0, rndCandicates.Count)];
        }

        return roamTileIndex;
    }
    
    /// <summary>
    /// The method searches by tile Index rather than list position; an index with no match, such as
    /// -1, changes nothing.
    /// </summary>
    protected void OccupyTile(int index) {
        for (int i=0; i<Pbase.UnobstructedPaths.Count; i++) {
            if (Pbase.UnobstructedPaths[i].Index == index) {
                Pbase.UnobstructedPaths[i].IsOccupied = true;
                break;
            }
        }
    }
    
    protected void UnOccupyTile(int index) {
        for (int i=0; i<Pbase.UnobstructedPaths.Count; i++) {
            if (Pbase.UnobstructedPaths[i].Index == index) {
                Pbase.UnobstructedPaths[i].IsOccupied = false;
                break;
            }
        }
    }

    protected void Move( bool isRun ) {
        if (mMoveIndex < mMoveV3s.Length) {
            // LookAt is used only to compute the target rotation; the old rotation is restored so
            // the turn can be tweened over 0.3 s.
            Quaternion prevRotation = gameObject.transform.rotation;
            gameObject.transform.LookAt(mMoveV3s[mMoveIndex]);
            Quaternion aimRotation = gameObject.transform.rotation;
            gameObject.transform.rotation = prevRotation;
            
            TweenParms tp = new TweenParms();
            tp.Prop( "rotation", aimRotation );
            tp.Ease( EaseType.Linear );
            HOTween.To( gameObject.transform, 0.3f, tp );

            tp = new TweenParms();
            tp.Prop( "position", mMoveV3s[mMoveIndex] );
            tp.Ease( EaseType.Linear );
            tp.OnComplete ( new TweenDelegate.TweenCallback(() => { Move(isRun); }) );
            // The leg's duration is distance divided by speed; for example, 6 units takes 3 s
            // walking and 1.5 s running.
            HOTween.To( gameObject.transform, (gameObject.transform.position - mMoveV3s[mMoveIndex]).magnitude / (isRun ? mRunSpeed : mWalkSpeed), tp );
        
            // The index advances after the tweens start, so each OnComplete moves on to the
            // following waypoint until the list is exhausted and mMoveCompleted runs.
            mMoveIndex++;
        }
        else {
            mMoveCompleted();
        }
    }

    protected void MoveTo(Vector3 dest, EventMoveCompleted completed, bool isRun) {
        if (isRun) {
            CurrentState = PlayerState.Run;
        }
        else {
            CurrentState = PlayerState.Walk;
        }
        HOTween.Kill(gameObject.transform);
        
        mMoveV3s = Pbase.CurPathFinding.FindPath(gameObject.transform.position, dest);
        // The first path point is skipped when the path has more than one point.
        mMoveIndex = (mMoveV3s.Length > 1 ? 1 : 0);
        if (mMoveV3s.Length > 0) {
            mMoveCompleted = completed;
            Move(isRun);
        }
        else {
            // With an empty path, the callback fires at once and the state stays Walk or Run.
            completed();
        }
    }

    // 角色逻辑的主循环
    virtual protected void Tick() {
        if (!mIsPause) {
            StayTime -= UnityEngine.Time.deltaTime;
            StayTime = Mathf.Max(StayTime, 0);
            mPerformer.Update();
        }
    }
}
