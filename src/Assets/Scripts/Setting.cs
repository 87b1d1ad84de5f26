/*
 * Shows a settings popup under the UI root with photo, store, sound, rate and close buttons.
 * ShowPanel instantiates the prefab, stores the caller's photo and store callbacks, then calls
 * Show to scale and fade the content in. Awake ties the two sound buttons to the global mute
 * state, and OnDestroy unties them. Clicks reach OnButtonClick, which matches the clicked button
 * by name; Hide animates the panel out and destroys it.
 */
using UnityEngine;

public class Setting : MonoBehaviour 
{
	public UIButton BtnPhoto;
	public UIButton BtnStore;
	public UIButton BtnSound;
	public UIButton BtnSoundMute;
	public UIButton BtnClose;
	public UIButton BtnRate;

	public UISprite Mask;
	
	public event PausePanel.EventClickButton OnClickPhoto;

	public delegate void EventClickStore();
	public event EventClickStore OnClickStore;

	public static void ShowPanel(PausePanel.EventClickButton onclickphoto, EventClickStore onclickstore)
	{
		GameObject rootUI = GameObject.Find("UI Root");
		// Each call adds a new panel instance from the Resources prefab.
		GameObject setting = NGUITools.AddChild(rootUI, Resources.Load("UI/Common/Prefabs/Setting") as GameObject);

		Setting settingP = setting.GetComponent<Setting>();

		settingP.OnClickPhoto = onclickphoto;
		settingP.OnClickStore = onclickstore;

		settingP.Show();
		
		Common.PlaySoundEffect("general:003");
	}
	
	void Awake()
	{
		WJSound2D.OnMuteCallback += OnMuteCallback;

		// Called once directly so the sound and muted buttons match the current mute state before
		// any change fires the event.
		OnMuteCallback(WJSound2D.Mute);
	}

	void OnDestroy()
	{
		// Unsubscribing keeps the static mute event from calling into a destroyed panel.
		WJSound2D.OnMuteCallback -= OnMuteCallback;
	}

	public void Show()
	{
		UIWidget content = WJUtils.FindGameObjectByName(gameObject,"Content").GetComponent<UIWidget>();
		// Content starts at 1% size and nearly transparent, and both tween to full over 0.4 s; the
		// mask fades from 0.01 to 0.4 only once the alpha tween completes.
		content.alpha = 0.01f;
		content.transform.localScale = Vector3.one * 0.01f;

		Holoville.HOTween.TweenParms parm =	new Holoville.HOTween.TweenParms();
		parm.Prop("localScale", Vector3.one);
		parm.Ease(Holoville.HOTween.EaseType.EaseInOutBack);
		Holoville.HOTween.HOTween.To(content.transform, 0.4f, parm);

		parm = new Holoville.HOTween.TweenParms();
		parm.Prop("alpha", 1.0f);	
		parm.Ease(Holoville.HOTween.EaseType.EaseInOutBack);
		parm.OnComplete(delegate() {
			Mask.alpha = 0.01f;
			parm = new Holoville.HOTween.TweenParms();
			parm.Prop("alpha", 0.4f);	
			Holoville.HOTween.HOTween.To(Mask, 0.3f, parm);
		});
		Holoville.HOTween.HOTween.To(content, 0.4f, parm);
	}

	public void Hide()
	{		
		Common.PlaySoundEffect("general:004");

		// Buttons are disabled first so clicks during the 0.4 s closing animation can't trigger
		// actions again; the panel is destroyed when the alpha tween ends.
		DisableButton();

		Holoville.HOTween.TweenParms parm = new Holoville.HOTween.TweenParms();
		parm.Prop("alpha", 0.001f);
		Holoville.HOTween.HOTween.To(Mask, 0.3f, parm);
		UIWidget content = WJUtils.FindGameObjectByName(gameObject, "Content").GetComponent<UIWidget>();

		parm = new Holoville.HOTween.TweenParms();
		parm.Prop("localScale", Vector3.one * 0.01f);
		parm.Ease(Holoville.HOTween.EaseType.EaseInOutBack);
		Holoville.HOTween.HOTween.To(content.transform, 0.4f, parm);
		parm = new Holoville.HOTween.TweenParms();
		parm.Prop("alpha", 0.01f);	
		parm.Ease(Holoville.HOTween.EaseType.EaseInOutBack);
		parm.OnComplete(delegate() { Destroy(gameObject); });
		Holoville.HOTween.HOTween.To(content, 0.4f, parm);
	}
	
	protected void DisableButton()
	{
		BtnPhoto.enabled = false;
		BtnStore.enabled = false;
		BtnSound.enabled = false;
		BtnClose.enabled = false;
		BtnRate.enabled = false;
		BtnSoundMute.enabled = false;
	}

	public void OnButtonClick()
	{
		// Buttons are told apart by GameObject name, so two buttons sharing a name would always
		// hit the earlier branch.
		string name = UIButton.current.name;

		Common.PlaySoundEffect("general:001");		

		if (name == BtnPhoto.name)
		{
			if (OnClickPhoto != null)
				OnClickPhoto();

			// The photo path destroys the panel at once, skipping Hide's sound and animation.
			Destroy(gameObject);
		}
		else if (name == BtnStore.name)
		{
			Hide();

			if (OnClickStore != null)
				OnClickStore();
		}
		else if (name == BtnSound.name || name == BtnSoundMute.name)
		{
			// Only the flag is flipped here; which button shows is left to OnMuteCallback.
			WJSound2D.Mute = !WJSound2D.Mute;
		}
		else if (name == BtnClose.name)
		{
			Hide();		
		}
		else if (name == BtnRate.name)
		{
			WJUtils.PromptForRating(string.Empty, "If you like this game please rate it to keep free updates coming. Thanks!", "https://play.google.com/store/apps/details?id=com.example.petfoodcarnival", false);
		}
	}

	private void OnMuteCallback(bool isMute)
	{
		// Exactly one sound button is active: the normal one when unmuted, the muted one when
		// muted.
		BtnSound.gameObject.SetActive(!isMute);
		BtnSoundMute.gameObject.SetActive(isMute);
	}
}
