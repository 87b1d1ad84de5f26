/*
 * Wraps a legacy Animation component so callers can play a clip and learn when it finishes.
 * PlayAnimation crossfades to a clip and records it as current. Update polls each frame, and once
 * the clip stops or passes the completion fraction it clears the current name. It then raises
 * OnAnimationCompleted, OnAnimationCompletedWithName and the virtual OnNotifyAnimationCompleted,
 * in that order.
 */
using UnityEngine;
using Holoville.HOTween;

public class Entity : MonoBehaviour
{
    public delegate void AnimationCompleted();
    public event AnimationCompleted OnAnimationCompleted;

    public delegate void AnimationCompletedWithName(string name,Entity sender);
    public event AnimationCompletedWithName OnAnimationCompletedWithName;

    protected string mCurrentAnimationName = string.Empty;
    /// <summary>
    /// Fraction of the clip (time divided by length) at which it counts as finished; with 0.9 and a
    /// 2 s clip, completion fires at 1.8 s.
    /// </summary>
    protected float mMaxAniCompletedProcess = 0.9f;
    protected float mAnimationSpeed = 1.0f;

    public float AnimationSpeed
    {
        get
        {
            return mAnimationSpeed;
        }
        set
        {
            mAnimationSpeed = value;
            if (mCurrentAnimationName != string.Empty)
            {
                animation[mCurrentAnimationName].speed = mAnimationSpeed;
            }
        }
    }

    void Update()
    {
        if (animation != null && mCurrentAnimationName != string.Empty)
        {
            if (
                !animation.IsPlaying(mCurrentAnimationName) ||
                mMaxAniCompletedProcess <= animation[mCurrentAnimationName].time / animation[mCurrentAnimationName].length)
            {
                // The name is cleared before the callbacks run, so a handler that starts a new
                // clip through PlayAnimation keeps that new name instead of having it wiped
                // afterwards.
                string completedName = mCurrentAnimationName;
                mCurrentAnimationName = string.Empty;
                if (OnAnimationCompleted != null)
                {
                    OnAnimationCompleted();
                }
                if (OnAnimationCompletedWithName != null)
                {
                    OnAnimationCompletedWithName(completedName, this);
                }

                OnNotifyAnimationCompleted(completedName);
            }
        }
    }
    virtual protected void OnNotifyAnimationCompleted(string name)
    { 
        // 子类继承实现即可
    }
    virtual public void PlayAnimation(string name,
        float fadelength,
        float maxAniCompletedProcess = 0.9f)
    {
        PlayAnimation(name, WrapMode.Once, fadelength, maxAniCompletedProcess);
    }
    virtual public void PlayAnimation(string name,
        WrapMode wm, float fadelength, float maxAniCompletedProcess = 0.9f)
    {
        if (animation != null)
        {
            animation.CrossFade(name, fadelength);
            mMaxAniCompletedProcess = maxAniCompletedProcess;
            animation.wrapMode = wm;
            // The stored speed is applied to each new clip, because the AnimationSpeed setter only
            // reaches the clip that is current when it is set.
            animation[name].speed = mAnimationSpeed;
            mCurrentAnimationName = name;
        }
    }

    virtual public void StopAnimation()
    {
        if (animation != null)
        {
            animation.Stop();
        }
    }
}
