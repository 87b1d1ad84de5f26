/*
 * Adds a ShowPrompt overload with a caller-chosen offset. The finger fades in once, with no
 * looping fade, then moves endlessly between a start point and a point offset.y lower, taking 0.8
 * s each way.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/**
 * 垂直方向YoYo的指示手指
 */

public class FingerVerticalPromptObjectYoYo : FingerPromptObject {
	public FingerVerticalPromptObjectYoYo()
	{}

	/// <summary>
	/// 显示带动画特效的手指动画（竖直方向）
	/// </summary>
	/// <param name="promptTarget">手指显示的目标物体</param>
	/// <param name="offset">手指相对于目标动画的位置</param>
	/// <param name="scale">手指动画的比例</param>
	public void ShowPrompt(GameObject promptTarget,float scale, Vector3 offset)
	{
		if (promptTarget == null)
		{
			return;
		}
		
		RefreshPrompt(promptTarget);
		
		StopAllTweener();
		
		//透明动作
		Sequence sequence = new Sequence ();
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		mPromptColorTweenComponent = sequence;
		mPromptColorTweenComponent.PlayForward ();

        Vector3 targetPosition;
        targetPosition = mPromptIcon.transform.localPosition;
        targetPosition.x += offset.x;
        // Example: offset (10, 100, 0) shifts the start by x 10 and by y 100/2 - 40 = 10. Zeroing
        // offset.x then makes the stroke purely vertical: down 100 to y -90 relative to the
        // target, then back up.
        targetPosition.y += (offset.y / 2) - 40;
        offset.x = 0;
        //设置位置
        mPromptIcon.transform.localPosition = targetPosition;

        sequence = new Sequence();
        sequence.Append(HOTween.To(mPromptIcon.transform, 0.8f, new TweenParms().Prop("localPosition", targetPosition - offset)));
        sequence.Append(HOTween.To(mPromptIcon.transform, 0.8f, new TweenParms().Prop("localPosition", targetPosition)));
		sequence.loops =-1;
		
		mPromptPosTweenComponent = sequence;
		mPromptPosTweenComponent.PlayForward();
	}
}
