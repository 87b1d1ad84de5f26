/*
 * Drives each Guest through a stage machine in mPerformer keyed by stage class name. A guest
 * starts in GuestStageTransfer and roams or idles until it can join the stall queue. It then walks
 * to its slot, turns to face -z, and steps forward until it reaches index 0, where it waits in
 * GuestStageReady while Tick drains StayTime. A timeout leads to Angry. Eat leads to Pay, and both
 * Angry and Pay end in Leave, which walks the guest two tiles sideways, drops it from the queue
 * and returns it to roaming. Touching a roaming, idle or waiting guest detours it through
 * GuestStageJump.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class GuestStage : Stage
{
#region 成员

    /// <summary>
    /// Guest this stage acts on; Guest.SuperAwake assigns it right after registering the stage.
    /// </summary>
    public Guest Self;
#endregion

}

public class GuestStageRoam : GuestStage
{
    public GuestStageRoam() { }
    public override void OnEnter()
    {
        base.OnEnter();
        // When the roam walk ends, the guest retries the queue. The bool argument is a coin flip,
        // because integer Range(0, 2) yields only 0 or 1.
        Self.Roam(new Player.EventMoveCompleted(delegate {
            Performer.SetNextStage("GuestStageTransfer");
        }), Random.Range(0,2) == 0);
    }
}

public class GuestStageIdle : GuestStage
{
    protected float mMaxDuration;
    public GuestStageIdle() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.CurrentState = PlayerState.Idle;
        // Float Range, so the idle lasts between 2 and 5 seconds of TickTime before the guest
        // roams again.
        mMaxDuration = Random.Range(2f, 5f);
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (TickTime > mMaxDuration)
        {
            Performer.SetNextStage("GuestStageRoam");
        }
    }
}

public class GuestStageTransfer : GuestStage
{
    public GuestStageTransfer() { }
    public override void OnEnter()
    {
        base.OnEnter();
        // During newbie guiding a guest only joins an empty queue; any occupant sends it back to
        // roaming.
        if (Self.Pbase.CurGuestQueue.QueryPeopleCount() > 0 && Self.Pbase.IsNewbieGuiding())
        {
            GotoNextRoamState();
        }
        else if (Self.Pbase.CanEnqueue() && Self.Pbase.CurGuestQueue.Enqueue(Self))
        {
            // Reached only when Pbase.CanEnqueue allowed it and CurGuestQueue.Enqueue accepted the
            // guest, so Pbase.Enqueue is told only about guests actually queued.
            Self.IsDidBehaviour = true;
            Self.Pbase.Enqueue();

            Performer.SetNextStage("GuestStageEnqueue");
        }
        else
        {
            GotoNextRoamState();
        }
    }
    /// <summary>
    /// The first failed attempt always roams and sets IsDidBehaviour. Later failures pick Idle or
    /// Roam with equal odds. A successful enqueue also sets the flag, and no code here clears it,
    /// so the forced roam happens at most once.
    /// </summary>
    protected void GotoNextRoamState()
    {
        if (!Self.IsDidBehaviour)
        {
            Performer.SetNextStage("GuestStageRoam");
            Self.IsDidBehaviour = true;
        }
        else
        {
            if (Random.Range(0, 2) == 0)
            {
                Performer.SetNextStage("GuestStageIdle");
            }
            else
            {
                Performer.SetNextStage("GuestStageRoam");
            }
        }
    }
}

public class GuestStageEnqueue : GuestStage
{
    public GuestStageEnqueue() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.EnableCollider(false);
        Self.Enqueue();
        // Runs to the position the queue assigned this guest, then turns to face front.
        Self.RunTo(Self.Pbase.CurGuestQueue.QueryQueueItem(Self).Position, new Player.EventMoveCompleted(delegate{
            Performer.SetNextStage("GuestStageTurnFront");
        }));
    }
    public override void OnExit()
    {
        base.OnExit();
        Self.EnableCollider(true);
    }
}

public class GuestStageTurnFront : GuestStage
{
    public GuestStageTurnFront() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.EnableCollider(false);
        Self.TurnFront(delegate {
            // Index 0 is the head of the queue: that guest gets served, and everyone else waits.
            if (Self.Pbase.CurGuestQueue.QueryIndexInQueue(Self) == 0)
            {
                Performer.SetNextStage("GuestStageReady");    
            }
            else
            {
                Performer.SetNextStage("GuestStageWaiting");
            }
        });
    }
    public override void OnExit()
    {
        base.OnExit();
        Self.EnableCollider(true);
    }
}

public class GuestStageWaiting : GuestStage
{
    public GuestStageWaiting() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.CurrentState = PlayerState.Idle;
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
        // Polled every frame; the queue decides when this guest may move up.
        if (Self.Pbase.CurGuestQueue.CanGoForwardInQueue(Self))
        {
            Performer.SetNextStage("GuestStageGoForward");
        }
    }
}

public class GuestStageGoForward : GuestStage
{
    public GuestStageGoForward() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.EnableCollider(false);
        // Walks one tile toward -z from its recorded slot. The queue record advances through
        // GoForwardInQueue only after the walk ends, so the index check that follows sees the new
        // place.
        Self.WalkTo(Self.Pbase.CurGuestQueue.QueryQueueItem(Self).Position+
            new Vector3(0, 0, -Self.Pbase.CurPathFinding.TileSize.z), 
            new Player.EventMoveCompleted(delegate{
            Self.Pbase.CurGuestQueue.GoForwardInQueue(Self);
            if (Self.Pbase.CurGuestQueue.QueryIndexInQueue(Self) == 0)
            {
                Performer.SetNextStage("GuestStageReady");
            }
            else
            {
                Performer.SetNextStage("GuestStageWaiting");
            }
        }));
    }

    public override void OnExit()
    {
        base.OnExit();
        Self.EnableCollider(true);
    }
}

public class GuestStageReady : GuestStage
{
    public GuestStageReady() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.EnableCollider(false);
        // Ready refills StayTime from the animal template, giving a full wait budget that Tick
        // then drains.
        Self.Ready();
        Self.ShowRecipeTips();
        Self.IsReadyEatFood = true;
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
        // Tick clamps StayTime at 0, so this fires once the budget is used up. IsEatAngry false
        // selects the plain Angry sound rather than the _eat variant.
        if (Self.StayTime <= 0)
        {
            Self.IsEatAngry = false;
            Performer.SetNextStage("GuestStageAngry");
        }
    }
    public override void OnExit()
    {
        base.OnExit();
        Self.EnableCollider(true);
        Self.HideRecipeTips();
        Self.IsReadyEatFood = false;
    }
}

public class GuestStageAngry : GuestStage
{
    public GuestStageAngry() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.EnableCollider(false);

        Self.CurrentState = PlayerState.Angry;
    }
    public override void OnUpdate()
    {
        base.OnUpdate();

        // The stage only waits for CurrentState to fall back to None before leaving.
        if (Self.CurrentState == PlayerState.None)
        {
            Performer.SetNextStage("GuestStageLeave");
        }
    }
    public override void OnExit()
    {
        base.OnExit();
        Self.EnableCollider(true);
    }
}

public class GuestStageEat : GuestStage
{
    public GuestStageEat() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.EnableCollider(false);

        Self.CurrentState = PlayerState.Eat;
    }
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (Self.CurrentState == PlayerState.None)
        {
            Performer.SetNextStage("GuestStagePay");
        }
    }
    public override void OnExit()
    {
        base.OnExit();
        Self.EnableCollider(false);
    }
}

public class GuestStagePay : GuestStage
{
    protected bool mIsRun;
    public GuestStagePay() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.EnableCollider(false);
        Self.CurrentState = PlayerState.Pay;
        mIsRun = false;
    }
    public override void OnUpdate()
    {
        base.OnUpdate();

        // Pay runs once, half a second into the stage; mIsRun stops it from repeating on later
        // frames.
        if (TickTime > 0.5f && !mIsRun)
        {
            mIsRun = true;
            Self.Pay();
        }
        if (Self.CurrentState == PlayerState.None)
        {
            Performer.SetNextStage("GuestStageLeave");
        }
    }
    public override void OnExit()
    {
        base.OnExit();
        Self.EnableCollider(true);
    }
}

public class GuestStageLeave : GuestStage
{
    public GuestStageLeave() { }
    public override void OnEnter()
    {
        base.OnEnter();
        Self.EnableCollider(false);
        // Leaving after Angry counts as unhappy, and any other previous stage, such as Pay, counts
        // as happy.
        Self.Preleave(!( LastStage == "GuestStageAngry" ));
        Self.LeaveStall(new Player.EventMoveCompleted(delegate{
            // The guest stays in CurGuestQueue until its walk two tiles away has finished.
            Self.Pbase.CurGuestQueue.Leavequeue(Self);           

            Performer.SetNextStage("GuestStageRoam");
        }));
    }
    public override void OnExit()
    {
        base.OnExit();
        Self.EnableCollider(true);
    }
}

public class GuestStageJump : GuestStage
{
    public GuestStageJump() { }
    public override void OnEnter()
    {
        base.OnEnter();

        Common.UmengEvent(Common.UmengEventType.touchChr);
        // Stops any HOTween tween targeting this transform before the jump.
        HOTween.Kill(Self.gameObject.transform);

        Self.CurrentState = PlayerState.Jump;
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (Self.CurrentState == PlayerState.None)
        {
            // A jump from roaming or idling resumes with another queue attempt, and a jump from
            // waiting returns to waiting.
            if (LastStage == "GuestStageRoam" || LastStage == "GuestStageIdle")
            {
                Performer.SetNextStage("GuestStageTransfer");
            }
            else
            {
                Performer.SetNextStage("GuestStageWaiting");
            }
        }
    }
}

public class Guest : Player
{
#region 成员

    public bool IsEatAngry { get; set; }
    public bool IsReadyEatFood { get; set; }
    public bool IsDidBehaviour;

    protected Recipe mRecipe;
    protected RecipeTips mRecipeTips;
#endregion

#region 实现于Player
    protected override void OnNotifyPlayAnimation(string animationName,EntityType type)
    {
        base.OnNotifyPlayAnimation(animationName, type);

        // Jump always plays its sound. Other clips stay silent while the guest waits or idles, and
        // None and empty sound IDs are skipped. Angry looks up Angry_eat instead of Angry when
        // IsEatAngry is set.
        if (animationName == "Jump")
        {
            string id = AnimalSoundTemplate.Tem(type.ToString(), animationName).soundID;
            Common.PlaySoundEffect3D(gameObject, id);
        }
        else if(mPerformer.GetCurStage() == "GuestStageWaiting" || mPerformer.GetCurStage() == "GuestStageIdle")
        {
            return;
        }
        else if (animationName != "None")
        {
            if (animationName == "Angry")
            {
                string id = AnimalSoundTemplate.Tem(type.ToString(), 
                    animationName + (IsEatAngry ? "_eat" : string.Empty)).soundID;
                if (id != string.Empty)
                {
                    Common.PlaySoundEffect3D(gameObject, id);
                }
            }
            else
            {
                string id = AnimalSoundTemplate.Tem(type.ToString(), animationName).soundID;
                if (id != string.Empty)
                {
                    Common.PlaySoundEffect3D(gameObject, id);
                }
            }
        }
    }
#endregion

#region 实现于Player
    protected override void SuperAwake()
    {
        base.SuperAwake();

        // Starts not ready to eat, then registers each stage under the exact string used in
        // SetNextStage calls and gives every stage this guest as Self.
        IsReadyEatFood = false;

        (mPerformer.Add("GuestStageRoam", new GuestStageRoam()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageIdle", new GuestStageIdle()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageTransfer", new GuestStageTransfer()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageEnqueue", new GuestStageEnqueue()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageTurnFront", new GuestStageTurnFront()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageWaiting", new GuestStageWaiting()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageGoForward", new GuestStageGoForward()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageReady", new GuestStageReady()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageAngry", new GuestStageAngry()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageEat", new GuestStageEat()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStagePay", new GuestStagePay()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageLeave", new GuestStageLeave()) as GuestStage).Self = this;
        (mPerformer.Add("GuestStageJump", new GuestStageJump()) as GuestStage).Self = this;
    }

    protected override bool OnTouchMeBegin(DragObject sender)
    {
        // Only roaming, idle and waiting guests jump on touch, but the base handler runs in every
        // case.
        if (mPerformer.GetCurStage() == "GuestStageRoam" || 
            mPerformer.GetCurStage() == "GuestStageIdle" ||
            mPerformer.GetCurStage() == "GuestStageWaiting")
        {
            mPerformer.SetNextStage("GuestStageJump");
        }

        return base.OnTouchMeBegin(sender);
    }

    protected override void Tick()
    {
        // Pausing freezes both the StayTime countdown and the stages, while newbie guiding freezes
        // only the countdown.
        if (!mIsPause)
        {
            if ( !Pbase.IsNewbieGuiding() )
            {
                StayTime -= Time.deltaTime;
                StayTime = Mathf.Max(StayTime, 0);
            }
            mPerformer.Update();
        }
    }

    public override void Enter()
    {
        base.Enter();

        // Each entry into play starts with an attempt to join the queue.
        mPerformer.SetNextStage("GuestStageTransfer");
    }
#endregion

#region 功能函数

    public void Enqueue()
    {
        base.Leave();
    }
    public void ShowRecipeTips()
    {
        GameObject content;
        Vector3 pos;
        float scale;
        // Pbase supplies the tip content, its scale and the recipe this guest now wants; EatFood
        // later checks against that stored recipe.
        Pbase.ShowRecipe(out content, out scale, out mRecipe);

        // The tip offset depends on the queue side: x is 0.15 in the left queue and -0.1
        // otherwise, with the same height and depth.
        if (Pbase.CurGuestQueue.IsInLeftQueue(this))
        {
            pos = new Vector3(0.15f, 0.1f, -0.6f);
        }
        else
        {
            pos = new Vector3(-0.1f, 0.1f, -0.6f);
        }
        mRecipeTips = RecipeTips.Append(this, pos);
        mRecipeTips.Show(content, scale);
    }

    public void Pay()
    {
        Common.PlaySoundEffect("general:006");
        Pbase.Pay(this);
    }

    public bool EatFood(Recipe recipe)
    {
        // Compares the offered recipe with == against the one from ShowRecipeTips; after
        // HideRecipeTips sets it to null, any non-null recipe fails.
        return mRecipe == recipe;
    }

    public void HideRecipeTips()
    {
        mRecipeTips.Hide();
        mRecipe = null;
    }

    public void Ready()
    {
        StayTime = Common.IsChristmasDay() ? 
            AnimalChirstmasTemplate.Tem( Type.ToString() ).StayTime :
            AnimalTemplate.Tem( Type.ToString() ).StayTime;
        CurrentState = PlayerState.Idle;
    }
    public void TurnFront(TweenDelegate.TweenCallback completed)
    {
        // LookAt finds the rotation that faces -z, and the old rotation is restored at once so
        // HOTween can turn smoothly from it to that target over 0.3 s.
        Quaternion old = gameObject.transform.rotation;
        gameObject.transform.LookAt(gameObject.transform.position + new Vector3(0,0,-1));
        Quaternion end = gameObject.transform.rotation;
        gameObject.transform.rotation = old;

        TweenParms tp = new TweenParms();
        tp.Prop("rotation", end);
        tp.Ease(EaseType.Linear);
        tp.OnComplete(completed);
        HOTween.To(gameObject.transform, 0.3f, tp);
    }
    public void Preleave(bool ishappy)
    {
        Pbase.ReceiveGuest(ishappy);
    }
    public void LeaveStall(EventMoveCompleted completed)
    {
        Vector3 pos;
        // Left-queue guests step out toward -x and others toward +x by two tiles; for example,
        // TileSize.x 0.5 gives a 1 unit walk.
        float dir = Pbase.CurGuestQueue.IsInLeftQueue(this) ? -1 : 1;
        pos = gameObject.transform.position + new Vector3(dir * Pbase.CurPathFinding.TileSize.x * 2, 0, 0);

        WalkTo(pos, completed);            
    }
    public void EnableCollider(bool able)
    {
        // The collider sits on MainEntity's GameObject, not on this Player object, and a missing
        // BoxCollider is ignored.
        BoxCollider bc = MainEntity.gameObject.GetComponent<BoxCollider>();
        if ( bc != null )
        {
            bc.enabled = able;
        }
    }

#endregion
}
