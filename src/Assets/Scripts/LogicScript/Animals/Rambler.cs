/*
 * Defines a wandering character as a Player with string-keyed stages that each hold a
 * back-reference to their Rambler. EnterMap moves it to the left born point, and Enter starts
 * roaming. Roam and Idle alternate through Transfer until StayTime runs out, then Leave and
 * LeaveMap walk it off the right side and deactivate it. A touch interrupts any stage with a jump
 * and then resumes leaving or roaming. Map points are computed in the parent's space, using the
 * pathfinding tile size.
 */
using UnityEngine;
using Holoville.HOTween;


// ------------------------------------------------------------------------
public class RamblerStage : Stage {
    /// <summary>
    /// This is set when the stage is registered in Rambler.SuperAwake, and every stage dereferences
    /// it.
    /// </summary>
    public Rambler Self;
}

// ------------------------------------------------------------------------
// 进场
// ------------------------------------------------------------------------
public class RamblerStageEnterMap : RamblerStage {
    
    public override void OnEnter() {
        base.OnEnter();

        // Random.Range(0, 2) gives 0 or 1, so the character runs or walks with equal chance.
        Self.ForceMoveTo(Self.QueryLeftBornPoint(), delegate {
            // On arrival, Enter switches the performer to roaming.
            Self.Enter();
        }, (Random.Range(0, 2) == 0 ? true : false) );
    }
}

// ------------------------------------------------------------------------
// 逛街
// ------------------------------------------------------------------------
public class RamblerStageRoam : RamblerStage {
    public override void OnEnter() {
        base.OnEnter();

        Self.Roam(delegate {
            // After each roam leg, Transfer decides what comes next.
            Performer.SetNextStage("RamblerStageTransfer");
        }, (Random.Range(0, 2) == 0 ? true : false) );
    }
}

// ------------------------------------------------------------------------
// 待机
// ------------------------------------------------------------------------
public class RamblerStageIdle : RamblerStage {
    public override void OnEnter() {
        base.OnEnter();
        
        Self.CurrentState = PlayerState.Idle;

        // Each idle lasts a random 2 to 5 s, measured against the stage's TickTime.
        mMaxDuration = Random.Range(2f, 5f);
    }
    
    public override void OnUpdate() {
        base.OnUpdate();

        if( TickTime > mMaxDuration ) {
            Performer.SetNextStage("RamblerStageRoam");
        }
    }
    protected float mMaxDuration;
}

// ------------------------------------------------------------------------
// 准备离场
// ------------------------------------------------------------------------
public class RamblerStageLeave : RamblerStage {
    public override void OnEnter() {
        base.OnEnter();
        Self.WalkTo( Self.QueryRightBornPoint(), delegate {
            Performer.SetNextStage("RamblerStageLeaveMap");
        });
        // The roam tile is released right away, while the walk to the right born point is still in
        // progress.
        Self.Leave();
    }
}

// ------------------------------------------------------------------------
// 离场
// ------------------------------------------------------------------------
public class RamblerStageLeaveMap : RamblerStage {
    public override void OnEnter() {
        base.OnEnter();
        Self.ForceMoveTo( Self.QueryRightMapOutsidePoint(), delegate {
            Performer.SetNextStage("None");
            Self.CurrentState = PlayerState.None;
            // The character is hidden at the off-map point and the performer is left on the "None"
            // stage.
            Self.gameObject.SetActive( false );
        }, (Random.Range(0, 2) == 0 ? true : false) );
        Self.Leave();
    }
}

// ------------------------------------------------------------------------
// 小动物跳一下
// ------------------------------------------------------------------------
public class RamblerStageJump : RamblerStage {
    public override void OnEnter() {
        base.OnEnter();
        Common.UmengEvent( Common.UmengEventType.touchChr );
        // Killing the transform tweens stops the character where it was touched, so the
        // interrupted move's callback never fires.
        HOTween.Kill( Self.gameObject.transform );
        Self.CurrentState = PlayerState.Jump;
    }
    
    public override void OnUpdate() {
        base.OnUpdate();
        // The stage waits for the Jump clip to finish, at which point Player sets the state to
        // None.
        if( Self.CurrentState == PlayerState.None ) {
            // A character that was leaving keeps leaving; anything else goes through Transfer, and
            // an interrupted roam is not resumed.
            if( LastStage == "RamblerStageLeave" ) {
                Performer.SetNextStage("RamblerStageLeave");
            }
            else if( LastStage == "RamblerStageLeaveMap" ) {
                Performer.SetNextStage("RamblerStageLeaveMap");
            }
            else {
                Performer.SetNextStage("RamblerStageTransfer");
            }
        }
    }
}

// ------------------------------------------------------------------------
public class RamblerStageTransfer : RamblerStage {
    /// <summary>
    /// The choice is made on the first update: leave when time is up, otherwise idle one time in
    /// three and roam two times in three.
    /// </summary>
    public override void OnUpdate() {
        base.OnUpdate();

        // StayTime is clamped at 0 in Tick, so this small threshold catches the moment it runs
        // out.
        if( Self.StayTime <= 0.01f ) {
            Performer.SetNextStage("RamblerStageLeave");
        }
        else {
            if( Random.Range(0, 3) == 0 ) {
                Performer.SetNextStage("RamblerStageIdle");
            }
            else {
                Performer.SetNextStage("RamblerStageRoam");
            }
        }
    }
}

// ------------------------------------------------------------------------
public class Rambler : Player
{
    override protected void OnNotifyPlayAnimation(string animationName, EntityType type)
    {
        base.OnNotifyPlayAnimation(animationName, type);
        if (animationName == "Jump")
        {
            Common.PlaySoundEffect3D(gameObject,
                                     AnimalSoundTemplate.Tem(type.ToString(), "Jump").soundID,
                                     false, 0.0f, 120.0f, 1.0f, 0.000f);
        }
    }
    override protected void SuperAwake() {
        base.SuperAwake();
        (mPerformer.Add( "RamblerStageRoam", new RamblerStageRoam() ) as RamblerStage).Self = this;
        (mPerformer.Add( "RamblerStageIdle", new RamblerStageIdle() ) as RamblerStage).Self = this;
        (mPerformer.Add( "RamblerStageLeave", new RamblerStageLeave() ) as RamblerStage).Self = this;
        (mPerformer.Add( "RamblerStageTransfer", new RamblerStageTransfer() ) as RamblerStage).Self = this;
        (mPerformer.Add( "RamblerStageJump", new RamblerStageJump() ) as RamblerStage).Self = this;
        (mPerformer.Add( "RamblerStageLeaveMap", new RamblerStageLeaveMap() ) as RamblerStage).Self = this;
        (mPerformer.Add( "RamblerStageEnterMap", new RamblerStageEnterMap() ) as RamblerStage).Self = this;
    }

    public Vector3 QueryLeftBornPoint() {
        // The left born point is the parent's origin in world space.
        return transform.parent.localToWorldMatrix.MultiplyPoint( Vector3.zero );
    }

    public Vector3 QueryLeftMapOutsidePoint() {
        // The outside points lie 15 units behind their born points along the parent's negative z.
        return transform.parent.localToWorldMatrix.MultiplyPoint( new Vector3(0, 0, -15) );
    }

    public Vector3 QueryRightBornPoint() {
        Matrix4x4 m44 = transform.parent.localToWorldMatrix;
        // The right born point is one tile size along the parent's x; for example, TileSize.x of
        // 20 gives parent-local (20, 0, 0).
        return m44.MultiplyPoint( new Vector3(Pbase.CurPathFinding.TileSize.x, 0, 0) );
    }

    public Vector3 QueryRightMapOutsidePoint() {
        Matrix4x4 m44 = transform.parent.localToWorldMatrix;
        return m44.MultiplyPoint( new Vector3(Pbase.CurPathFinding.TileSize.x, 0, -15) );
    }
    
    public override void Enter() {
        base.Enter();
        mPerformer.SetNextStage("RamblerStageRoam");
    }

    public void EnterMap() {
        mPerformer.SetNextStage( "RamblerStageEnterMap" );
    }

    /// <summary>
    /// Any touch switches to the Jump stage before the base hook's result is returned.
    /// </summary>
    protected override bool OnTouchMeBegin( DragObject sender ) {
        mPerformer.SetNextStage("RamblerStageJump");

        return base.OnTouchMeBegin( sender );
    }
}
