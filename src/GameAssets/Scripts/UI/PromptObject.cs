/*
 * Base class for on-screen hint icons. The constructor calls the virtual Init, which creates an
 * NGUI sprite under the object named "UI Root" and hides it. ShowPrompt maps a scene object onto
 * the UI camera and starts endless colour and scale pulses, and HidePrompt replaces them with a
 * one-off fade. Every tween is kept in one of three fields, so StopAllTweener can kill it before
 * the next animation starts; subclasses reuse these fields and helpers.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;


/// <summary>
/// 提示对象类
/// </summary>
public class PromptObject
{
	#region 各种参数
	/// <summary>
	/// Every tween in this class and its subclasses moves, scales or fades this one sprite.
	/// </summary>
	protected UISprite mPromptIcon;
	protected ABSTweenComponent mPromptColorTweenComponent;
	protected ABSTweenComponent mPromptScaleTweenComponent;
	protected ABSTweenComponent mPromptPosTweenComponent;
	#endregion
	public UISprite PromptIcom
	{
		get
		{
			return mPromptIcon;
		}
	}
	
	#region 通用方法
	
	/// <summary>
	/// 添加prompticon
	/// </summary>
	/// <param name='uiAtlasPath'>
	/// UI atlas path.
	/// </param>
	/// <param name='spriteName'>
	/// Sprite name.
	/// </param>
	protected void AddPromptIcon(string uiAtlasPath, string spriteName)
	{
		// Finds the parent by the name "UI Root" and loads the atlas from Resources on each call.
		// MakePixelPerfect sizes the sprite to its atlas pixels.
		mPromptIcon = NGUITools.AddSprite(GameObject.Find("UI Root"), 
		                                  Resources.Load(uiAtlasPath,typeof(UIAtlas)) as UIAtlas,
		                                  spriteName);
		
		mPromptIcon.MakePixelPerfect ();
		
		mPromptIcon.name="Ignore me~";
	}
	
	/// <summary>
	///停止所有tween
	/// </summary>
	protected void StopAllTweener()
	{
		// Each tween is killed and then nulled, so a second call skips it and no field is left
		// pointing at a dead tween.
		if (mPromptColorTweenComponent != null)
		{
			mPromptColorTweenComponent.Kill();
			mPromptColorTweenComponent = null;
		}
		
		
		if (mPromptScaleTweenComponent != null)
		{
			mPromptScaleTweenComponent.Kill();
			mPromptScaleTweenComponent = null;
		}
		
		if (mPromptPosTweenComponent != null)
		{
			mPromptPosTweenComponent.Kill();
			mPromptPosTweenComponent = null;
		}
	}
	#endregion
	#region 共有方法
	/// <summary>
	/// Because Init is virtual and called here, a subclass's Init runs before that subclass's
	/// constructor body.
	/// </summary>
	public PromptObject ()
	{
		Init ();
	}
	
	
	
	/// <summary>
	/// 初始化promptobject
	/// </summary>
	protected virtual void Init()
	{
		AddPromptIcon("UI/P001/Atlas/P001UI", "tip002");
		mPromptIcon.color = new Color(1.0f,1.0f,1.0f,0);
	}
	
	/// <summary>
	/// 刷新位置
	/// </summary>
	protected virtual void RefreshPrompt(GameObject promptTarget)
	{
		// Camera.main gives the target's screen point, the UI camera turns that point back into a
		// world point, and z = 0 flattens it onto the UI plane.
		Vector3 position = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(promptTarget.transform.position));
		position.z = 0;
		
		mPromptIcon.transform.position = position;
	}
	
	/// <summary>
	/// 显示提示
	/// </summary>
	public virtual void ShowPrompt(GameObject promptTarget,float scale)
	{
		if (promptTarget == null)
		{
			return;
		}
		RefreshPrompt(promptTarget);
		
		StopAllTweener();
		
		//透明动作
		Sequence sequence = new Sequence ();
		sequence.Append (HOTween.To (mPromptIcon, 0.6f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,1.0f))));
		sequence.Append (HOTween.To (mPromptIcon, 0.6f, new TweenParms ().Prop ("color",  new Color (1.0f,1.0f,1.0f,0.0f))));
		sequence.loops = -1;
		mPromptColorTweenComponent = sequence;
		mPromptColorTweenComponent.PlayForward ();
			
		//缩放动作
		mPromptIcon.transform.localScale = new Vector3(scale,scale,1);
		sequence = new Sequence ();
		// The scale pulses between 1.15 and 0.85 times the given scale; for example, scale 2
		// swings between 2.3 and 1.7 in 0.6 s steps. This keeps it in step with the 1.2-second
		// colour loop.
		sequence.Append (HOTween.To (mPromptIcon.transform, 0.6f, new TweenParms ().Prop ("localScale",  new Vector3 (scale+0.15f*scale,scale+0.15f*scale,1))));
		sequence.Append (HOTween.To (mPromptIcon.transform, 0.6f, new TweenParms ().Prop ("localScale",  new Vector3 (scale-0.15f*scale,scale-0.15f*scale,1))));
		sequence.loops = -1;
		mPromptScaleTweenComponent = sequence;
		mPromptScaleTweenComponent.PlayForward ();
	}
	
	/// <summary>
	/// 隐藏提示
	/// </summary>
	public virtual void HidePrompt()
	{
		StopAllTweener();
		
		TweenParms tp = new TweenParms();
		//1.0f是在覆盖情况中直接显示，而不是还需要一个缩放动画
		tp.Prop("localScale",new Vector3(1.0f,1.0f,1.0f));
		mPromptScaleTweenComponent = HOTween.To(mPromptIcon.transform,0.3f,tp);
		
		//close the sprite Color
		tp = new TweenParms();
		tp.Prop("color",new Color(1.0f,1.0f,1.0f,0));
		mPromptColorTweenComponent = HOTween.To(mPromptIcon,0.3f,tp);
	}
	#endregion
}
