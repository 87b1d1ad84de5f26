/*
 * Shows a modal message box with either Yes/No or a single OK button and reports the choice
 * through an optional callback. The static helpers instantiate the prefab under "UI Root". Init
 * then sets the text and visible buttons, and Show reveals the box, optionally after a delay. A
 * click first starts Hide, which disables the buttons and destroys the box after its exit
 * animation. The callback is then invoked with the result.
 */
using UnityEngine;
using Holoville.HOTween;

public class MessageBoxDialog : MonoBehaviour 
{
	public enum MessageBoxType
	{
		YesNo,
		OK,
	}

	public enum MessageBoxResult
	{
		Yes,
		No,
		OK,
	}
	
	public delegate void OnMessageBoxCallbackDelegate(MessageBoxResult result);

	static public void ShowMessageYesNo(string text,OnMessageBoxCallbackDelegate callback = null,float delay = 0)
	{
		ShowDialog(MessageBoxType.YesNo,text,callback,delay);
	}
	
	static public void ShowMessage(string text,OnMessageBoxCallbackDelegate callback = null,float delay = 0)
	{
		ShowDialog(MessageBoxType.OK,text,callback,delay);
	}

	static private void ShowDialog(MessageBoxType mtype,string text,OnMessageBoxCallbackDelegate callback,float delay)
	{
		GameObject ui = GameObject.Find ("UI Root");
		GameObject go = ui.AddChild(Resources.Load ("UI/Common/Prefabs/MessageBox") as GameObject);
		MessageBoxDialog dlg = go.GetComponent<MessageBoxDialog> ();

		// Init runs before Show so the text and button set are in place when the content appears.
		dlg.Init(mtype,text,callback);
		dlg.Show(delay);
	}

	public UILabel LabelText;
	public UIButton ButtonYes;
	public UIButton ButtonNo;
	public UIButton ButtonOK;
	public UISprite Mask;

	private OnMessageBoxCallbackDelegate m_callback = null;
	public void Init(MessageBoxType mtype,string text,OnMessageBoxCallbackDelegate callback)
	{
		m_callback = callback;
		LabelText.text = text;
		// Only one set of buttons is active: YesNo enables Yes and No, and OK enables only OK.
		ButtonYes.gameObject.SetActive(mtype == MessageBoxType.YesNo);
		ButtonNo.gameObject.SetActive(mtype == MessageBoxType.YesNo);
		ButtonOK.gameObject.SetActive(mtype == MessageBoxType.OK);
	}

	public void Show(float delay)
	{
		if(delay <= 0)
		{
			DoShow();
		}
		else
		{
			// With a delay, the content is hidden at once and DoShow re-enables it later; the mask
			// stays untouched until then.
			GameObject content = transform.Find("Content").gameObject;
			content.gameObject.SetActive(false);

			Invoke("DoShow",delay);
		}
	}

	private void DoShow()
	{
		Common.PlaySoundEffect ("general:003");
		// Mask
		TweenParms parms = new TweenParms();
		// The mask fades to 0.4 alpha over 0.3 seconds to dim what lies behind. Hide fades it back
		// to 0.01 rather than 0.
		parms.Prop("alpha", 0.4f);
		HOTween.To (Mask, 0.3f, parms);
		
		// Dialog
		GameObject content = transform.Find("Content").gameObject;
		content.SetActive(true);
		WJAction.ActionShowDialog(content,WJAction.DialogAnimationType.ScaleEaseBack,null);
	}

	public void Hide()
	{
		Common.PlaySoundEffect ("general:004");
		
		// Colliders are switched off so no further click reaches OnButtonClick while the exit
		// animation runs.
		ButtonYes.collider.enabled = false;
		ButtonNo.collider.enabled = false;
		ButtonOK.collider.enabled = false;
		
		// Mask
		TweenParms parms = new TweenParms();
		parms.Prop("alpha", 0.01f);
		HOTween.To (Mask, 0.3f, parms);
		
		// Dialog
		GameObject content = transform.Find("Content").gameObject;
		WJAction.ActionHideDialog(content,WJAction.DialogAnimationType.ScaleEaseBack,
		                          delegate (GameObject go){
			Destroy(gameObject);
		});
	}

	public void OnButtonClick()
	{
		Common.PlaySoundEffect ("general:001");
		// Hide starts before the callback runs, so a callback that opens another box does so while
		// this one is animating out.
		Hide();

		string buttonname = UIButton.current.name;
		
		if(buttonname == "ButtonYES")
		{
			if(m_callback != null)
			{
				m_callback(MessageBoxResult.Yes);
			}
		}
		else if(buttonname == "ButtonNO")
		{
			if(m_callback != null)
			{
				m_callback(MessageBoxResult.No);
			}
		}
		else if(buttonname == "ButtonOK")
		{
			if(m_callback != null)
			{
				m_callback(MessageBoxResult.OK);
			}
		}
		else
		{
			if(m_callback != null)
			{
				m_callback(MessageBoxResult.OK);
			}
		}
	}
}
