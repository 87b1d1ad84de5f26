/*
 * Shows the same hand sprite as FingerPromptObject, but it does not move. ShowPrompt places the
 * hand on the target plus an offset and loops only the 1.1-second alpha pulse, and HidePrompt
 * fades it out.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class FingerClickPromptObject : PromptObject {
	
	public FingerClickPromptObject():base()
	{ }
	
	//初始化
	protected override void Init()
	{
		AddPromptIcon("UI/P004/Atlas/P004","cow_hand");
		
		//隐藏
		mPromptIcon.color = new Color(1.0f,1.0f,1.0f,0);
	}
	
	public void ShowPrompt(GameObject promptTarget,Vector3 offset)
	{
		if (promptTarget == null)
		{
			return;
		}
		
		RefreshPrompt(promptTarget);
		
		StopAllTweener();
		
		//添加独特增加偏移方法
		mPromptIcon.gameObject.transform.localPosition += offset;
		//透明动作
		Sequence sequence = new Sequence ();
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.5f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,0.0f))));
		sequence.loops = -1;
		mPromptColorTweenComponent = sequence;
		mPromptColorTweenComponent.PlayForward ();
	}
	
	public override void HidePrompt()
	{
		StopAllTweener();
		
		//close the sprite Color
		TweenParms tp = new TweenParms();
		tp.Prop("color",new Color(1.0f,1.0f,1.0f,0));
		mPromptColorTweenComponent = HOTween.To(mPromptIcon,0.3f,tp);
	}
	
}
