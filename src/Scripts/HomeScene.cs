/*
 * Runs the title screen through the PBase hooks. Awake-time setup registers a mute listener and
 * syncs the sound button. Start adds HomeSceneEntity to each listed character and shows the
 * more-games button, and InitGame starts music and sounds, using the Christmas track on Christmas
 * days. OnDestroy removes the listener, hides the button and stops the friend sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class HomeScene : PBase {

	public List<GameObject> Characters = new List<GameObject>();

	protected override void SuperAwake ()
	{
		CloseTheMultiTouch();
		AutoInitEventMask();
		WJSound2D.OnMuteCallback += new WJSound2D.OnMuteDelegate(OnMuteCallback);
    	// Called once directly so that the button matches the current mute state before any
    	// change.
    	OnMuteCallback(WJSound2D.Mute);
		HideAds();
	}
	
	protected override void SuperStart ()
	{
		for (int i=0; i<Characters.Count; i++)
		{
            Characters[i].AddComponent<HomeSceneEntity>();
		}
		WJUtils.ShowMoreGameButton(-1, -1, 74, 74, "APP_ID_PLACEHOLDER", "market://search?q=examplestudio&c=apps", '1', false);
	}
	
	protected override void InitGame ()
    {
		WJSound2D.PlayBackgroundMusic(Common.IsChristmasDay() ? 
			"Audio/background/MainSceneChristmas" : "Audio/background/MainScene");
		Common.PlaySoundEffect("general:002", 1, false, 1);
		Common.PlaySoundEffect("general:friend_happy", 2, false, 1);
		AutoInitChirstmasDisplay();
	}
	
	private void OnDestroy()
	{
		WJSound2D.OnMuteCallback -= new WJSound2D.OnMuteDelegate(OnMuteCallback);
		WJUtils.HideMoreGameButton();
		Common.StopSoundEffect("general:friend_happy");
	}
	
	public void OnClickPlay()
	{
		WJUtils.ShowChartboostOnPlayButton(true);
		LoadingScene.GotoScene("MainScene");
		// Touch is switched off after the load request, so the screen takes no further taps while
		// it loads.
		SetSceneTouchEnable(false);
	}

	public void OnClickInfo()
	{
		InfoDialog.ShowDialog();
	}

	public void OnClickSound()
	{
		WJSound2D.Mute = !WJSound2D.Mute;
	}

	public void OnClickForParents()
	{
		WJUtils.ShowForParentDialog("APP_ID_PLACEHOLDER", "http://parents.example/for_parents.html");
	}

	protected void OnMuteCallback(bool isMute)
	{
		UISprite sprite = GameObject.Find("SoundButton").GetComponent<UISprite>();
        UIButton button = sprite.gameObject.GetComponent<UIButton>();
        sprite.spriteName = isMute ? "button003" : "button002";
        button.normalSprite = sprite.spriteName;
        button.hoverSprite = sprite.spriteName;
        button.disabledSprite = sprite.spriteName;
        // Every state shows the same sprite except pressed, which uses the name plus "s", for
        // example "button003s" when muted.
        button.pressedSprite = sprite.spriteName + "s";
	}

	protected override PageNumber GetPageNum()
	{
		return PageNumber.None;
	}
}
