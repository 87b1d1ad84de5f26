/*
 * A juicer driven by a small state machine. PutFruit animates a dropped fruit into the jar, closes
 * the cap and ends in FruitPlaced; a switch click then runs Make. When the Spine animation on
 * track 0 completes, the state moves to Completed and OnMakeCompleted is raised. The scene then
 * sets Pouring, which plays the dispense animation on track 1, and its completion returns the
 * machine to Idle. The State setter carries each state's visual side effects, and FruitName
 * selects the animation names, the skin and the bubble tint.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// 搅拌机的状态。
/// </summary>
public enum P003MachineState
{
	Idle,				// 空闲。
	FruitPlacing,		// 正在放水果。
	FruitPlaced,		// 水果已放。
	Making,				// 制作中。
	Completed,			// 制作完毕。
	Pouring,			// 倒饮料。
}

/// <summary>
/// 搅拌机。
/// </summary>
public class P003Machine : MonoBehaviour
{
	public DragObject SwitchButton;		// 开关按钮。
	public UISprite SwitchSprite;		// 开关精灵。
	public GameObject Cap;				// 杯盖。
	public SkeletonAnimation SkeletonAni;			// 动画
	public GameObject PositionSign;		// 水果应该放置的位置。
	public GameObject PutFruitPos;		// 水果悬停的位置。
	public UISprite FruitSprite;		// 放置在搅拌机里的水果图片。
	/// <summary>
	/// Created on entering Completed and stopped on entering Pouring, so Pouring must come after
	/// Completed.
	/// </summary>
	protected ParticleControl mParticleControl;		// 泡泡特效。
	protected P003MachineState mState = P003MachineState.Idle;		// 当前状态。
	
	/// <summary>
	/// 动画完毕的委托。
	/// </summary>
	public delegate void EventMakeCompleted();
	public event EventMakeCompleted OnMakeCompleted;
	public event EventMakeCompleted OnBeginMake;
	
	/// <summary>
	/// Holds the dropped object's name, such as fruit003, which builds aniMill_fruit003,
	/// aniDis_fruit003 and the skin name.
	/// </summary>
	public string FruitName { get; set; }
	
	/// <summary>
	/// 当前状态。
	/// </summary>
	public P003MachineState State
	{
		get { return mState; }
		set
		{
			// Side effects run before mState is stored, so State still returns the old state while
			// they run.
			switch(value)
			{
			case P003MachineState.Idle:
				// Idle and Making swap the switch sprite and toggle its DragObject; the two
				// placing states change nothing.
				SwitchSprite.spriteName = "juicerButton";
				SwitchButton.enabled = true;
				break;
			case P003MachineState.FruitPlacing:
				break;
			case P003MachineState.FruitPlaced:
				break;
			case P003MachineState.Making:
				SwitchSprite.spriteName = "juicerButton_enter";
				SwitchButton.enabled = false;
				break;
			case P003MachineState.Completed:
			{
				GameObject go;
				Color c = Color.white;
				go = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "ParticlePosition");
				// Bubbles spawn at the ParticlePosition child; the tint uses 0–255 components
				// divided by 255, and an unlisted fruit name stays white.
				mParticleControl = ParticleControl.Generate(go, Vector3.zero, "Bubble");

				
				if(FruitName == "fruit001")
				{
					c = new Color(62f, 33f, 135f, 255f);
				}
				else if(FruitName == "fruit002")
				{
					c = new Color(225f, 26f, 23f, 255f);
				}
				else if(FruitName == "fruit003")
				{
					c = new Color(84f, 0f, 135f, 255f);
				}
				else if(FruitName == "fruit004")
				{
					c = new Color(128f, 126f, 0f, 255f);
				}
				else if(FruitName == "fruit005")
				{
					c = new Color(78f, 135f, 0f, 255f);
				}
				else if(FruitName == "fruit006")
				{
					c = new Color(139f, 84f, 0f, 255f);
				}
				else if(FruitName == "fruit007")
				{
					c = new Color(255f, 255f, 255f, 255f);
				}
				else if(FruitName == "fruit008")
				{
					c = new Color(43f, 14f, 17f, 255f);
				}
				ParticleRenderer pr = mParticleControl.gameObject.GetComponent<ParticleRenderer>();
				pr.material.SetColor("_TintColor", c / 255f);

				//这主要是用来调整排序的。
				RenderQueueAdjust rqa = mParticleControl.gameObject.AddComponent<RenderQueueAdjust>();
				rqa.RenderQueue = 3003;
				break;
			}
			case P003MachineState.Pouring:
				mParticleControl.Stop();
				// Track 1 carries the dispense animation; OnAnimationComplete maps its end back to
				// Idle.
				SkeletonAni.state.SetAnimation(1, "aniDis_" + FruitName, false);
				break;
			}
			mState = value;
		}
	}
	
	void Awake()
	{
		// The switch gets a DragObject that cannot move, so a tap reaches OnClickSwitch without
		// dragging it.
		SwitchButton = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "switch").AddComponent<DragObject>();
		SwitchButton.CanDragMove = false;
		SwitchButton.TouchEffectRotationBy = Vector3.zero;
		SwitchButton.TouchEffectPositionBy = Vector3.zero;
		SwitchButton.OnClick+= OnClickSwitch;
		FruitName = string.Empty;
		
		SwitchSprite = SwitchButton.gameObject.GetComponent<UISprite>();
		Cap = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "cap");
		SkeletonAni = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "juice").GetComponent<SkeletonAnimation>();
		PositionSign = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "cappoint");
		PutFruitPos = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "fruitPutPoint");
		FruitSprite = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "fruit").GetComponent<UISprite>();
		
		// Set through the property so the switch sprite and enabled flag match Idle from the
		// start.
		State = P003MachineState.Idle;
		
		SkeletonAni.state.Complete += OnAnimationComplete;

	}
	
	/// <summary>
	/// 放入一种水果。
	/// </summary>
	/// <param name="item"></param>
	public void PutFruit(DragItem item)
	{
        // As with the glass, the dragged fruit is sent home and a copy parented to the machine
        // flies in instead.
        UISprite sprite = item.gameObject.GetComponent<UISprite>();

		sprite.alpha = item.GobackSpriteAlpha;
		HOTween.Kill(sprite);
		item.GoBack(0, 0, true);
		
		UISprite newSprite = NGUITools.AddChild(gameObject).AddComponent<UISprite>();
		newSprite.atlas = sprite.atlas;
		newSprite.spriteName = sprite.spriteName;
        newSprite.transform.position = sprite.transform.position;
		newSprite.depth = sprite.depth;
		newSprite.MakePixelPerfect();
		
		// The cap opens while the copy flies to the hover point (0.4 s), then the copy drops to
		// the fruit slot (0.3 s). The slot sprite pulses, fades and takes the new fruit's sprite,
		// and the cap closes before FruitPlaced is set.
		Open();
		
		TweenParms tp = new TweenParms();
        tp.Prop("position", PutFruitPos.transform.position);
		tp.OnComplete(delegate ()
		{
			newSprite.depth = FruitSprite.depth;
			tp = new TweenParms();
            tp.Prop("position", FruitSprite.transform.position);
			tp.OnComplete(delegate()
			{
				Common.PlaySoundEffect("P003:002");
				tp = new TweenParms();
				tp.Prop("localScale", Vector3.one * 2);
				HOTween.To(FruitSprite.transform, 0.2f, tp);
				
				tp = new TweenParms();
				tp.Prop("alpha", 0.01f);
				tp.OnComplete(delegate()
				{
					FruitSprite.spriteName = newSprite.spriteName;
					FruitSprite.transform.localScale = Vector3.one;
					FruitSprite.alpha = 1f;
					FruitSprite.MakePixelPerfect();
					MonoBehaviour.Destroy(newSprite.gameObject);
					
					tp = new TweenParms();
					tp.Prop("localRotation", Vector3.zero);
					tp.Ease(EaseType.EaseInOutBack);
					tp.OnComplete(delegate()
					{
						State = P003MachineState.FruitPlaced;
					});
					HOTween.To(Cap.transform, 0.3f, tp);
				});
				HOTween.To(FruitSprite, 0.2f, tp);
			});
            HOTween.To(newSprite.transform , 0.3f, tp);
		});
		HOTween.To(newSprite.transform, 0.4f, tp);	
		
		// FruitPlacing is set right away, so the scene refuses another fruit until the whole chain
		// finishes.
		State = P003MachineState.FruitPlacing;
		
		FruitName = item.gameObject.name;
	}
	
	/// <summary>
	/// 放置水果完毕就可以开机器制作了。
	/// </summary>
	public void Make()
	{
		State = P003MachineState.Making;

		// Track 0 is the milling animation; its end is what moves the state to Completed.
		SkeletonAni.state.SetAnimation(0, "aniMill_" + FruitName , false);
		SkeletonAni.skeleton.SetSkin(FruitName);
		
		// Tweens left over from PutFruit are killed first so they do not override the scale and
		// fade below.
		HOTween.Kill(FruitSprite);
		HOTween.Kill (FruitSprite.transform);
		
		TweenParms tp = new TweenParms();
		tp.Prop("localScale", Vector3.one * 2);
		HOTween.To(FruitSprite.transform, 0.2f, tp);
		
		tp = new TweenParms();
		tp.Prop("alpha", 0.01f);
		HOTween.To(FruitSprite, 0.2f, tp);
	}
	
	/// <summary>
	/// 打开杯盖。
	/// </summary>
	public void Open()
	{
		// Each cap method kills running cap tweens first, so a new rotation starts from the
		// current angle.
		HOTween.Kill(Cap.transform);
		TweenParms tp = new TweenParms();
		tp.Prop("localRotation", new Vector3(0f, 0f, -50f));
		HOTween.To(Cap.transform, 0.15f, tp);
	}
	
	/// <summary>
	/// 合上盖子。
	/// </summary>
	public void Close()
	{
		HOTween.Kill(Cap.transform);
		
		TweenParms tp = new TweenParms();
		tp.Prop("localRotation", Vector3.zero);
		tp.Ease(EaseType.EaseInOutBack);
		HOTween.To(Cap.transform, 0.3f, tp);
	}
	
	/// <summary>
	/// 动画一结束，就改变状态。
	/// </summary>
    protected void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Only tracks 0 and 1 change state; completions on other tracks are ignored.
		if(trackIndex == 0)
		{
			State = P003MachineState.Completed;
			
			if(OnMakeCompleted != null)
			{
				OnMakeCompleted();
			}
		}
		else if(trackIndex == 1)
		{
			State = P003MachineState.Idle;
		}
	}
	
	/// <summary>
	/// 用户点击开关。
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	protected bool OnClickSwitch(DragObject obj)
	{
		// A click while Idle only shakes the cap; clicks in states other than Idle and FruitPlaced
		// do nothing, and false is returned in every case.
		if(State == P003MachineState.Idle)
		{
			ShakeCap();
			return false;
		}
		else if(State == P003MachineState.FruitPlaced)
		{
			Make();
			
			if(OnBeginMake != null)
			{
				OnBeginMake();
			}
			return false;
		}
		
		return false;
	}
	
	/// <summary>
	/// 开盖再合上，无奈确认盖子还在自己的位置上。
	/// </summary>
	protected void ShakeCap()
	{
		HOTween.Kill(Cap.transform);
		
		TweenParms tp = new TweenParms();
		// Opens to half the full angle (-25 against -50), then springs shut with a bounce ease.
		tp.Prop("localRotation", new Vector3(0f, 0f, -25f));
		tp.OnComplete(delegate()
		{
			tp = new TweenParms();
			tp.Prop("localRotation", Vector3.zero);
			tp.Ease(EaseType.EaseInOutBack);
			HOTween.To(Cap.transform, 0.3f, tp);
		});
		HOTween.To(Cap.transform, 0.15f, tp);
	}
}
