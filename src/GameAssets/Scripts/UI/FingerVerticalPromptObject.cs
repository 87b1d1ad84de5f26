/*
 * A finger prompt that bobs vertically. It overrides FingerPromptObject's scaled ShowPrompt,
 * keeping the 1.1-second alpha pulse but replacing the horizontal slide with a 150-unit vertical
 * stroke.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

//垂直显示提示的指针（during上下移动）
public class FingerVerticalPromptObject : FingerPromptObject {
	public FingerVerticalPromptObject()
	{}
	
   
	//overrider
	public override void ShowPrompt(GameObject promptTarget,float scale)
	{
		if (promptTarget == null)
		{
			return;
		}
		
		RefreshPrompt(promptTarget);
		
		StopAllTweener();
		// The scale is set after the null check here, so a null target leaves the scale untouched.
		mPromptIcon.transform.localScale = Vector3.one * scale;
		
		//透明动作
		Sequence sequence = new Sequence ();
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.5f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,0.0f))));
		sequence.loops = -1;
		mPromptColorTweenComponent = sequence;
		mPromptColorTweenComponent.PlayForward ();
		
		
		// The start is raised by half the stroke, and the motion ends half a stroke below the
		// target. Example: a target at local y 0 starts at y 75 and moves to y -75.
		Vector3 targetPosition,offset = new Vector3(0,150,0);
		targetPosition = mPromptIcon.transform.localPosition;
		targetPosition.y += (offset.y /2);
		//设置位置
		mPromptIcon.transform.localPosition = targetPosition;
		
		sequence = new Sequence();
		sequence.Append(HOTween.To(mPromptIcon.transform,0.3f,new TweenParms().Prop("localPosition", targetPosition)));
		sequence.Append(HOTween.To(mPromptIcon.transform,0.8f,new TweenParms().Prop("localPosition", targetPosition - offset)));
		sequence.loops =-1;
		
		mPromptPosTweenComponent = sequence;
		mPromptPosTweenComponent.PlayForward();
	}
}
