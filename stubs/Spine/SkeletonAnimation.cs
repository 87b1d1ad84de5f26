// Stand-in for Spine (skeleton animation renderer): plain, no skeleton is drawn; animations are names whose time runs
// for a 1 s placeholder length, so that the Complete event comes when the game waits for it.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    private Spine.AnimationState m_state;
    private Spine.Skeleton m_skeleton;
    private string m_animationName;

    public bool loop;
    public float timeScale = 1f;

    // Made on first use and owned by this component (an Instantiate copy gets its own, as Unity's Awake would make).
    public Spine.AnimationState state
    {
        get
        {
            if (m_state == null || !ReferenceEquals(m_state.m_owner, this)) m_state = new Spine.AnimationState(this);
            return m_state;
        }
    }

    public Spine.Skeleton skeleton
    {
        get
        {
            if (m_skeleton == null || !ReferenceEquals(m_skeleton.m_owner, this)) m_skeleton = new Spine.Skeleton(this);
            return m_skeleton;
        }
    }

    /// <summary>The animation on track 0; setting a new name starts it (looping as <see cref="loop"/> says).</summary>
    public string AnimationName
    {
        get { return state.CurrentName(0); }
        set
        {
            if (m_animationName == value) return;
            m_animationName = value;
            if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
            else state.SetAnimation(0, value, loop);
        }
    }

    /// <summary>Back to the setup pose: tracks cleared, default skin, then the AnimationName starts again.</summary>
    public void Reset()
    {
        state.ClearTracks();
        skeleton.SetSkin(null);
        if (!string.IsNullOrEmpty(m_animationName)) state.SetAnimation(0, m_animationName, loop);
    }

    private void Awake()
    {
        if (!string.IsNullOrEmpty(m_animationName) && state.CurrentName(0) == null) state.SetAnimation(0, m_animationName, loop);
    }

    private void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}
