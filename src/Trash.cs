/*
 * Accepts dragged objects dropped near a trash point and animates them into the can. Takeout
 * measures the screen-space distance from the object to the "point" child. Within
 * TakeoutMinDistance, it disables the object and tweens it to the point. It then shrinks, drops
 * and spins the object while the can's sprites are swapped, and finally destroys it.
 * OnTakeoutBegin and OnTakeoutEnd bracket this sequence.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Trash : MonoBehaviour 
{
	public delegate void EventTakeout();
	public event EventTakeout OnTakeoutBegin;
	public event EventTakeout OnTakeoutEnd;

	[RangeAttribute(0,1000)]
	public float TakeoutMinDistance = 150f;

	protected UISprite mFront;
	protected UISprite mBack;
	protected GameObject mPoint;

	void Awake()
	{
		mFront = WJUtils.FindGameObjectByName(gameObject,"front").GetComponent<UISprite>();
		mBack = WJUtils.FindGameObjectByName(gameObject,"back").GetComponent<UISprite>();
		mPoint = WJUtils.FindGameObjectByName(gameObject,"point");
	}

	public bool Takeout(DragObject obj)
	{
		bool isinner = false;
		Vector2 objScreenPos = (Vector2)UICamera.mainCamera.WorldToScreenPoint(obj.transform.position);
		Vector2 pointScreenPos = (Vector2)UICamera.mainCamera.WorldToScreenPoint(mPoint.transform.position);

		// The distance is in screen pixels. An offset of (90, 120) gives 150, which is accepted at
		// the default limit.
		Vector2 delta = objScreenPos - pointScreenPos;
		if(delta.magnitude <= TakeoutMinDistance)
		{
			if(OnTakeoutBegin != null)
			{
				OnTakeoutBegin();
			}
			// The object loses input focus and its DragObject is disabled before tweening, so it
			// cannot be dragged away mid-animation.
			obj.RemoveEventFocus();
			obj.enabled = false;

			HOTween.Kill(obj);
			TweenParms parms = new TweenParms();
			parms.Prop("position",mPoint.transform.position);
			parms.OnComplete(()=>{
				// 进入垃圾桶后关闭伪3D显示
				mFront.depth = 90;
				mBack.spriteName = "trash002";
				parms.Prop("localScale",Vector3.one * 0.001f);
				parms.Prop ("localPosition",obj.transform.localPosition + new Vector3(0,-80,0));
				parms.Prop ("localRotation",new Vector3(0,0,180));
				parms.OnComplete(()=>{
					// 当垃圾删除后调整伪3D显示
					mFront.depth = 0;
					mBack.spriteName = "trash001";
					Destroy(obj.gameObject);

					if(OnTakeoutEnd != null)
					{
						OnTakeoutEnd();
					}
				});
				HOTween.To(obj.transform,0.5f,parms);
			});
			HOTween.To(obj.transform,0.2f,parms);

			isinner = true;
		}

		// Returns true only when the drop was accepted; otherwise the object is left untouched.
		return isinner;
	}
}
