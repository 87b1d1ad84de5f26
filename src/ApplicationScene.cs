/*
 * Drives app start-up: it starts the WJUtils services, plays the title sound, clears per-launch
 * video flags, fetches the seasonal date window and runs a splash sequence. The splash is a chain
 * of callbacks. The splash image fades in, and one second later LoadFirstScene loads HomeScene.
 * HideSplash then fades a white screen in over it; when that finishes, the splash is released and
 * the white screen fades out and is released. OnSplashHided then does the post-splash ad and
 * rating setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ApplicationScene : WJApplication
{
    private const string FIRST_SCENE_NAME = "HomeScene";

    private const float LOAD_FIRST_SCENE_WAIT_TIME = 1.00f;
    private const float SPLASH_WAIT_TIME = 0.00f;

    private WJScreenFade m_splashFade;

    public override void OnApplicationStart()
    {
        WJUtils.Start(Common.PACKAGE_NAME, "YOUR_APP_KEY");

        WJUtils.SetIapDisabled(true);

        WJSound2D.PlayEffect("Audio/titlesound", false);

        ShowSplash();

        ClearGetFree();

        // Runs alongside the splash; its result only changes the stored dates, so the splash
        // sequence does not wait for it.
        StartCoroutine("GetChirstmasDay");
    }

    public override void OnApplicationWillEnterForeground()
    {
        WJUtils.UpdateMoreGameData(Common.THIS_APP_ID);
        WJUtils.CheckRatingOnStartup(Common.RATE_TITLE, Common.RATE_MESSAGE, Common.RATE_URL);

        // forceCount is true, so a ChartBoost is requested on every return to the foreground
        // unless ads are removed.
        Common.ShowChartBoost(true);
    }

    public override void OnApplicationDidEnterBackground()
    {

    }

    public override void OnMoreGameEvent(WJApplication.MoreGameEvent e)
    {
        switch (e)
        {
            case WJApplication.MoreGameEvent.Show:
            case WJApplication.MoreGameEvent.Selected:
                Common.PlaySoundEffectOneShot("general:003");
                break;
            case WJApplication.MoreGameEvent.Close:
                Common.PlaySoundEffectOneShot("general:004");
                break;
        }
    }

    private void ShowSplash()
    {
        int width = Screen.width;
        int height = Screen.height;
        string textureName;
        float delay = SPLASH_WAIT_TIME;

        // A square screen falls through to the portrait image.
        if (width > height)
        {
            textureName = Common.SPLASH_NAME_LANDSCAPE;
        }
        else
        {
            textureName = Common.SPLASH_NAME_PORTRAIT;
        }

        Texture2D splasheTextrue = Resources.Load<Texture2D>(textureName);
        m_splashFade = WJScreenFade.ShowScreenFade(
            WJScreenFade.FadeMode.FadeIn,
            Color.white,
            splasheTextrue,
            delay, 0f, 0f, OnSplashFadeInComplete, 99f
        );
        // Kept alive across the scene load in LoadFirstScene, so the splash stays on screen until
        // OnWhiteFadeInComplete releases it.
        UnityEngine.Object.DontDestroyOnLoad(m_splashFade.gameObject);
    }

    private void OnSplashFadeInComplete(WJScreenFade fade)
    {
        Invoke("LoadFirstScene", LOAD_FIRST_SCENE_WAIT_TIME);
    }

    private void LoadFirstScene()
    {
        Application.LoadLevel(FIRST_SCENE_NAME);
        Invoke("HideSplash", SPLASH_WAIT_TIME);
    }

    private void HideSplash()
    {
        WJScreenFade fadeWhite = WJScreenFade.ShowScreenFade(
            WJScreenFade.FadeMode.FadeIn,
            Color.white,
            Common.SPLASH_FLOW_TIME,
            OnWhiteFadeInComplete, 100
        );
        fadeWhite.gameObject.transform.position += new Vector3(1000f, 0f, 0f);
        UnityEngine.Object.DontDestroyOnLoad(fadeWhite);

        WJUtils.CallAction_Void(WJUtils.E_MULTI_ACTION.SHOW_FREE_APP_NEW, "");
    }

    private void OnWhiteFadeInComplete(WJScreenFade fade)
    {
        // The white screen now covers everything, so the splash can be dropped before the white
        // fades out to reveal HomeScene.
        m_splashFade.Release();
        fade.ShowScreenFade(
            WJScreenFade.FadeMode.FadeOut,
            OnWhiteFadeOutComplete, Common.SPLASH_FLOW_TIME
        );
    }

    private void OnWhiteFadeOutComplete(WJScreenFade fade)
    {
        fade.Release();
        OnSplashHided();
    }

    private void OnSplashHided()
    {
        WJUtils.UpdateMoreGameData(Common.THIS_APP_ID);
        WJUtils.CheckRatingOnStartup(Common.RATE_TITLE, Common.RATE_MESSAGE, Common.RATE_URL);

        WJUtils.PrepareAdsFullScreen(Common.GOODLE_ADS_ID_INTERSTITIAL);
        
        // The key defaults to 1, so only the very first launch takes this branch. It records that
        // the first run happened and skips the ChartBoost that later launches show.
        if (PlayerPrefs.GetInt("isFirstRunAfterInstall", 1) == 1)
        {
            PlayerPrefs.SetInt("isFirstRunAfterInstall", 0);
            PlayerPrefs.Save();
        }
        else
        {
            Common.ShowChartBoost(true);
        }
    }

    /// <summary>
    /// Deletes the "_video_done" flag of each StoreTemplate listed under "House", so those flags
    /// last for one launch only.
    /// </summary>
    protected void ClearGetFree()
    {
        List<StoreTemplate> all = StoreTemplate.Lis("House");
        for (int i = 0; i < all.Count; i++)
        {
            PlayerPrefs.DeleteKey(all[i].key + "_video_done");
        }
    }

    IEnumerator GetChirstmasDay()
    {
        WWW www = new WWW("http://studio.example/appconf/petfoodcarnival.txt");
        yield return www;

        // On a download error nothing changes, and IsChristmasDay keeps using the window saved in
        // UserData by an earlier successful fetch, or else the built-in default.
        if (string.IsNullOrEmpty(www.error))
        {
            Common.SetChristmasDay(www.text);
            Singleton<UserData>.Instance.SetValue("ChristmasDay", www.text);
        }
    }
}
