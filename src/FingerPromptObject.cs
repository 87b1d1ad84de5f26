/*
 * Drives a hand sprite that points at scene objects. Each Show method maps a target into the UI
 * camera's space, kills any running tweens, then starts two endless HOTween sequences: one pulses
 * the alpha and one moves the sprite along a path. Both loops last 1.1 s (0.3 + 0.5 + 0.3 for
 * colour, 0.3 + 0.8 for position), so the fade and the motion stay in step. HidePrompt stops both
 * and fades the sprite out, and the next Show call kills that fade through StopAllTweener.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class FingerPromptObject : PromptObject
{
	public FingerPromptObject():base()
	{ }
	
	//初始化
	protected override void Init()
	{
		AddPromptIcon("UI/P004/Atlas/P004","cow_hand");
		
		//隐藏
		mPromptIcon.color = new Color(1.0f,1.0f,1.0f,0);
	}
	
	/// <summary>
	/// 提示对象带指定偏移量的提示
	/// </summary>
	/// <param name="promptTarget">
	/// A <see cref="GameObject"/>
	/// </param>
	public void ShowPrompt(GameObject promptTarget,Vector3 offset)
	{
		if (promptTarget == null)
		{
			return;
		}
		
		// RefreshPrompt snaps the icon onto the target first, so the offset below is added to a
		// fresh position and does not pile up across calls.
		RefreshPrompt(promptTarget);
		
		StopAllTweener();
		
		//透明动作
		Sequence sequence = new Sequence ();
		// Fades in over 0.3 s. The second step tweens to the same opaque colour, so it just holds
		// for 0.5 s before the 0.3 s fade out. loops = -1 repeats the sequence without end.
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.5f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,0.0f))));
		sequence.loops = -1;
		mPromptColorTweenComponent = sequence;
		mPromptColorTweenComponent.PlayForward ();
		
		
		// Only moveOffset is initialised here; it slides the finger 150 units to the right.
		// Example: a target mapped to local (10, 20, 0) with offset (0, 30, 0) starts at (10, 50,
		// 0) and slides to (160, 50, 0).
		Vector3 targetPosition,moveOffset = new Vector3(150,0,0);
		targetPosition = mPromptIcon.transform.localPosition + offset;
		//设置位置
		mPromptIcon.transform.localPosition = targetPosition;
		
		sequence = new Sequence();
		// The first step targets the start point, so each loop holds there or returns there for
		// 0.3 s before the 0.8 s slide.
		sequence.Append(HOTween.To(mPromptIcon.transform,0.3f,new TweenParms().Prop("localPosition", targetPosition)));
		sequence.Append(HOTween.To(mPromptIcon.transform,0.8f,new TweenParms().Prop("localPosition", targetPosition + moveOffset)));
		sequence.loops =-1;
		
		mPromptPosTweenComponent = sequence;
		mPromptPosTweenComponent.PlayForward();
	}
	
	/// <summary>
	///通过指定方向决定指针偏移 带scale
	/// </summary>
	/// <param name="moveDirector">
	/// A <see cref="Vector3"/>偏移量
	/// </param>
	/// <param name="offset">
	/// A <see cref="Vector3"/> 整体偏移
	/// </param>
	public void ShowPromptObjectWithDirector(GameObject start,Vector3 moveDirector,Vector3 offset,float scale)
	{
		StopAllTweener();
		// Maps the target's world position to a screen point through Camera.main, then back to
		// world space through the UI camera, and sets z to 0. This path sets the icon's world
		// position directly and does not call RefreshPrompt.
		Vector3 begin = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(start.transform.position));
		begin.z = 0;
		begin += offset;
		Vector3 end = moveDirector + begin;
		
		//设置缩放
		mPromptIcon.transform.localScale = Vector3.one * scale;
		
		//设置透明
		Sequence sequence = new Sequence ();
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1f,1f,1f,1f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.5f, new TweenParms ().Prop ("color",  new Color (1f,1f,1f,1f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1f,1f,1f,0f))));
		sequence.loops = -1;
		mPromptColorTweenComponent = sequence;
		mPromptColorTweenComponent.PlayForward ();
		
		//设置位置
		mPromptIcon.transform.position = begin;
		
		sequence = new Sequence();
		sequence.Append(HOTween.To(mPromptIcon.transform,0.3f,new TweenParms().Prop("position", begin)));
		sequence.Append(HOTween.To(mPromptIcon.transform,0.8f,new TweenParms().Prop("position",end)));
		sequence.loops =-1;
		
		mPromptPosTweenComponent = sequence;
		mPromptPosTweenComponent.PlayForward();
	}
	
	//显示箭头的起点，终点和偏移
	public void ShowPromptObjectToObject(GameObject start,GameObject end,Vector3 offsetStart,Vector3 offsetEnd)
	{
		StopAllTweener();
		Vector3 begin = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(start.transform.position));
		begin.z = 0;
		begin +=  offsetStart;
		
		// Both endpoints go through the same camera mapping, so the finger travels between where
		// the two objects appear on screen, each shifted by its own offset.
		Vector3 finish = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(end.transform.position));
		finish.z = 0;
		finish +=  offsetEnd;
		
		//透明动作
		Sequence sequence = new Sequence ();
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1f,1f,1f,1f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.5f, new TweenParms ().Prop ("color",  new Color (1f,1f,1f,1f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1f,1f,1f,0f))));
		sequence.loops = -1;
		mPromptColorTweenComponent = sequence;
		mPromptColorTweenComponent.PlayForward ();
		
		//设置位置
		mPromptIcon.transform.position = begin;
		
		sequence = new Sequence();
		sequence.Append(HOTween.To(mPromptIcon.transform,0.3f,new TweenParms().Prop("position", begin)));
		sequence.Append(HOTween.To(mPromptIcon.transform,0.8f,new TweenParms().Prop("position", finish)));
		sequence.loops =-1;
		
		mPromptPosTweenComponent = sequence;
		mPromptPosTweenComponent.PlayForward();
	}
	
	/// <summary>
	/// Works like ShowPrompt(GameObject, Vector3) but reversed, with a caller-chosen path: the
	/// finger starts at target + offset + moveOffset and moves back to target + offset.
	/// </summary>
	public void ShowPromptRightToLeft(GameObject promptTarget,Vector3 offset,Vector3 moveOffset)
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
		sequence.Append (HOTween.To (mPromptIcon, 0.5f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.3f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,0.0f))));
		sequence.loops = -1;
		mPromptColorTweenComponent = sequence;
		mPromptColorTweenComponent.PlayForward ();
		
		
		Vector3 targetPosition;
		targetPosition = mPromptIcon.transform.localPosition + offset;
		//设置位置
		mPromptIcon.transform.localPosition = targetPosition + moveOffset;
		
		sequence = new Sequence();
		sequence.Append(HOTween.To(mPromptIcon.transform,0.3f,new TweenParms().Prop("localPosition", targetPosition + moveOffset)));
		sequence.Append(HOTween.To(mPromptIcon.transform,0.8f,new TweenParms().Prop("localPosition", targetPosition)));
		sequence.loops =-1;
		
		mPromptPosTweenComponent = sequence;
		mPromptPosTweenComponent.PlayForward();
	}
	
	/// <summary>
	/// The scale is applied before the delegated call, so it is kept even when that call returns
	/// early on a null target.
	/// </summary>
	public override void ShowPrompt(GameObject promptTarget,float scale)
	{
		mPromptIcon.transform.localScale = Vector3.one * scale;
		ShowPrompt(promptTarget,Vector3.zero);
	}
	
	/// <summary>
	/// Unlike PromptObject.HidePrompt, this leaves the scale unchanged and only fades alpha to 0
	/// over 0.3 s. The fade is stored in the colour slot, so a later Show call can kill it.
	/// </summary>
	public override void HidePrompt()
	{
		StopAllTweener();
		
		//close the sprite Color
		TweenParms tp = new TweenParms();
		tp.Prop("color",new Color(1.0f,1.0f,1.0f,0));
		mPromptColorTweenComponent = HOTween.To(mPromptIcon,0.3f,tp);
	}
	
}
