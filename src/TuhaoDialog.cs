/*
 * Shows a popup character with a line of text and a sound. It slides up from below, dims a mask,
 * and closes again by timer or by a tap on the mask. Show's pop-in and Hide's pop-out chain tweens
 * on the dialog transform and the Mask. mIsShowed becomes true only after the mask finishes fading
 * in. Tuhao keeps playing a random idle animation.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class TuhaoDialog : MonoBehaviour 
{
	public Entity Tuhao;
	public UILabel Label;
	public UISprite Mask;

	protected bool mIsShowed = false;
	protected bool mCanClose = false;

	protected string mLastSound = string.Empty;

	void Start()
	{
		// Random.Range with ints excludes the upper bound, so this picks Idle_01, Idle_02 or
		// Idle_03. Each completed animation starts another random one.
		Tuhao.PlayAnimation("Idle_0"+Random.Range(1,4),0.1f,0.9f);
		Tuhao.OnAnimationCompletedWithName += OnNotifyAnimationCompleted;

		DragObject ctrl = Mask.gameObject.AddComponent<DragObject>();
		ctrl.NoTouchEffect = true;
		ctrl.CanDragMove = false;
		ctrl.OnTouchBegin += OnTouchMask;
	}

	public void Show(bool canclose,float duration,string text,string soundId,TweenDelegate.TweenCallback callback,bool autohide = true)
	{
		this.gameObject.SetActive(true);

		// 设置显示文字
		Label.text = text;
		mCanClose = canclose;

		// 播放相关音效
		mLastSound = soundId;
		Common.PlaySoundEffect(soundId);

		// Killing earlier tweens lets Show be called again while open. If the dialog is already
		// shown, the pop-in is skipped and only the timer restarts; if it is still popping in, the
		// pop-in starts over from -250.
		HOTween.Kill(this.gameObject.transform);
		HOTween.Kill(Mask);
		// 弹出效果
		if(!mIsShowed)
		{
			this.gameObject.transform.localPosition = new Vector3(0,-250,0);
			Mask.alpha = 0.01f;
			
			TweenParms parms = new TweenParms();
			parms.Prop("localPosition",Vector3.zero);
			parms.Ease(EaseType.EaseInOutBack);
			parms.OnComplete(()=>{
				// 遮罩效果
				parms = new TweenParms();
				parms.Prop("alpha",0.3f);
				parms.OnComplete(()=>{
					mIsShowed = true;
				});
				HOTween.To(Mask,0.3f,parms);
			});
			HOTween.To(this.gameObject.transform,1,parms);
		}

		// 隐藏效果
		{
			// A localScale tween to one serves as a timer of length duration. On completion it
			// hides the dialog when autohide is set, then runs callback.
			TweenParms parms = new TweenParms();
			parms.Prop("localScale",Vector3.one);
			parms.OnComplete(()=>{
				if(autohide)
				{
					Hide();
				}
				if(callback != null)
				{
					callback.Invoke();
				}
			});
			HOTween.To(this.gameObject.transform,duration,parms);
		}
	}

	public void Hide()
	{
		// 停止正在播放的音效
		Common.StopSoundEffect(mLastSound);

		// Killing the transform tweens also cancels Show's pending timer, so its callback does not
		// run after a hide.
		HOTween.Kill(this.gameObject.transform);
		HOTween.Kill(Mask);
		mIsShowed = false;
		{
			TweenParms parms = new TweenParms();
			parms.Prop("alpha",0.01f);
			parms.OnComplete(()=>{
				// 弹下效果
				parms = new TweenParms();
				parms.Prop("localPosition",new Vector3(0,-250,0));
				parms.Ease(EaseType.EaseInOutBack);
				parms.OnComplete(()=>{
					this.gameObject.SetActive(false);
				});

				HOTween.To(this.gameObject.transform,1,parms);
			});
			HOTween.To(Mask,0.3f,parms);
		}
	}

	protected bool OnTouchMask(DragObject sender)
	{
		// Taps close the dialog only when Show allowed closing and the pop-in has finished.
		if(mCanClose && mIsShowed)
		{
			Hide();
		}

		return false;
	}

	protected void OnNotifyAnimationCompleted(string name,Entity sender)
	{
		Tuhao.PlayAnimation("Idle_0"+Random.Range(1,4),0.1f,0.9f);
	}
}
