/*
 * Shows a "current/max" guest counter that fades out after a short time. AddGuest bumps the count,
 * fades the widget in, and floats a "+1" copy of the label upward. The text is refreshed only
 * after that copy has faded and been destroyed, and the hide timer is then restarted.
 */
using UnityEngine;
using Holoville.HOTween;

public class GuestCountInfo : MonoBehaviour
{
	public int MaxGuestCount;
	protected int mCurrentCount;
	protected UILabel mLabel;

	void Start ()
	{
		// Needs a child named "label" that carries a UILabel; the counter starts at 0.
		mLabel = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "label").GetComponent<UILabel>();
		Refresh();
		Invoke("Hide", 2f);
	}

	public void AddGuest()
	{
		TweenParms parms;
		mCurrentCount++;
		GameObject copyGO = Instantiate(mLabel.gameObject) as GameObject;
		copyGO.transform.parent = mLabel.transform.parent;
		copyGO.layer = mLabel.gameObject.layer;
		copyGO.transform.localPosition = mLabel.transform.localPosition + new Vector3(0f, -10f, 0f);
		copyGO.transform.localRotation = Quaternion.identity;
		copyGO.transform.localScale = Vector3.one;
		UILabel label = copyGO.GetComponent<UILabel>();
		label.fontSize = 32;
		label.text = "+1";
		label.alpha = 0.01f;
		parms = new TweenParms();
		parms.Prop("alpha", 1f);
		parms.OnComplete(delegate() 
		{    
			parms = new TweenParms();
			parms.Prop("localPosition", label.transform.localPosition + new Vector3(0f, 40f, 0f));
			HOTween.To(label.transform, 0.4f, parms);
			parms = new TweenParms();
			parms.Prop("alpha", 1f);
			parms.OnComplete(delegate() 
			{    
				parms = new TweenParms();
				parms.Prop("alpha", 0.01f);
				parms.OnComplete(delegate() 
				{    
					Destroy(label.gameObject);
					Refresh();
				});
				HOTween.To(label, 0.25f, parms);
			});
			HOTween.To(label, 0.15f, parms);
		});
		// The whole widget fades in over 0.3 seconds, and the +1 rise and its fades are chained
		// from the completion of that fade.
		HOTween.To(gameObject.GetComponent<UIWidget>(), 0.3f, parms);
		// Each new guest pushes the hide back to 3 seconds from now.
		CancelInvoke("Hide");
		Invoke("Hide", 3f);
	}

	private void Refresh()
	{
		mLabel.text = mCurrentCount + "/" + MaxGuestCount;
	}

	protected void Hide()
	{
		TweenParms parms;
		parms = new TweenParms();
		parms.Prop("alpha", 0.01f);
		HOTween.To(gameObject.GetComponent<UIWidget>(), 0.3f, parms);
	}
}
