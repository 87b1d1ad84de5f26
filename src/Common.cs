/*
 * Static helpers shared by the game's screens: banner and ChartBoost ads, purchase and ownership
 * checks, product prices read from a plist, 2D and 3D sound playback, the seasonal date window and
 * analytics events. Several helpers keep static state between calls: the last banner position, a
 * ChartBoost call counter, a map from each sound key to its latest playing sound id, and the start
 * and end month and day of the seasonal window. Ownership and sound lookups go through the
 * StoreTemplate and SoundTemplate tables, and owned flags and progress counters are read from and
 * written to UserData.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Common
{
    public const string URL_TWITTER = "http://twitter.com/examplestudio";
    public const string URL_FACEBOOK = "http://studio.example/facebook";
    public const string URL_FOR_PARENTS = "http://studio.example/for_parents.html";

    public const string MESSAGE_RESET = "Reset?|Are you sure you want to reset?";
    public const string MESSAGE_GOHOME = "Are you sure you want to start over? All changes will be lost.";

    public const string FACEBOOK_APPID = "YOUR_FACEBOOK_APP_ID";

    public const string FACEBOOK_SHARE = "";

    public const string SAVETO_ALBUM_FOLDER = "PetFoodCarnival";

    public const string PACKAGE_NAME = "com.torvilor.petfoodcarnival";

    public const string DESCRIPTION_NAME = "美食嘉年华";

    public const string THIS_APP_ID = "YOUR_APP_ID";
    public const string THIS_APP_STORE_URL = "market://details?id=com.torvilor.petfoodcarnival";
    public const string THIS_APP_STORE_URL_LONG = "https://play.google.com/store/apps/details?id=com.torvilor.petfoodcarnival";

    public const string GOOGLE_ADS_ID = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    public const string GOODLE_ADS_ID_INTERSTITIAL = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";

    public const string EMAIL_FEEDBACK = "contact@studio.example|反馈 美食嘉年华!(Android) V";
    public const string EMAIL_SHARE = "|美食嘉年华!|找到一个很好玩的儿童游戏，赶快下载下来玩玩吧!\n\n 这是下载地址: market://details?id=com.torvilor.petfoodcarnival|";
    public const string RATE_TITLE = "";
    public const string RATE_MESSAGE = "If you like this game please rate it to keep free updates coming. Thanks!";
    public const string RATE_URL = "https://play.google.com/store/apps/details?id=com.torvilor.petfoodcarnival";
    public const bool RATE_NEW_VERSION_RATE_AGAIN = false;
    public const string URL_MOREGAME_DEF = "market://search?q=libiitech&c=apps";
    //----------------------
    // Launch Images
    //----------------------
    public const string SPLASH_NAME = "Splash/Default-Portrait";
    public const string SPLASH_NAME_PORTRAIT = "Splash/Default-Portrait";
    public const string SPLASH_NAME_LANDSCAPE = "Splash/Default-Landscape";
    public const float SPLASH_FLOW_TIME = 0.5f;
    public const float SCREEN_FADE_TIME = 0.5f;

    public enum UmengEventType
    {
        playGame,
        starGet,
        useCamera,
        touchChr,
        decorateBuy,
        exitGame,
        storeOpen,
        enterGame
    }


    /// <summary>
    /// With checkAll, the id of the store's Else:UnlockAll entry is passed to WJUtils along with
    /// iapId; otherwise null is passed. That store entry must exist, since Tem returns null for a
    /// missing key and IapId would then be read from null.
    /// </summary>
    public static bool IsInAppPurchased(string iapId, bool checkAll = true)
    {
        // try all
        string unlockAllIapId = null;

        if (checkAll)
        {
            unlockAllIapId = StoreTemplate.Tem("Else", "UnlockAll").IapId;
        }

        return WJUtils.IsInAppPurchased(iapId, unlockAllIapId);
    }

    public static bool IsInAppPurchasedAll()
    {
        return IsInAppPurchased("all");
    }

    public enum AdsPosition
    {
        Top,
        Bottom,
    }

    /// <summary>
    /// Remembered by ShowAds and read back by ShowAdsLastPos and SetUIAnchorOffsetByAds; it starts
    /// as Bottom.
    /// </summary>
    private static AdsPosition s_lastAdPos = AdsPosition.Bottom;

    public static void ShowAds(AdsPosition adPos)
    {
        // Returns before storing the position, so while ads are removed the last position stays
        // unchanged.
        if (IsAdsRemoved())
        {
            return;
        }

        s_lastAdPos = adPos;

        // Top passes -1 and Bottom passes -2 as the y argument.
        int y = (adPos == AdsPosition.Top) ? -1 : -2;

        WJUtils.ShowAds(GOOGLE_ADS_ID, '5', -2, y);
    }

    public static AdsPosition GetAdsLastPos()
    {
        return s_lastAdPos;
    }

    public static void ShowAdsLastPos()
    {
        ShowAds(s_lastAdPos);
    }

    public static Vector2 GetAdsRealSize()
    {
        if (IsAdsRemoved())
        {
            return Vector2.zero;
        }

        return WJUtils.GetAdsRealSize('5');
    }

    /// <summary>
    /// Converts the banner's pixel size to NGUI units; with ads removed the size is zero.
    /// </summary>
    public static Vector2 GetAdsRealSizeNgui()
    {
        return WJUtils.Pixel2Ngui(GetAdsRealSize());
    }

    public static bool IsAdsRemoved()
    {
        return WJUtils.IsAdsRemoved();
    }

    public static bool IsAdsReallyVisible()
    {
        return WJUtils.IsAdsReallyVisible();
    }

    /// <summary>
    /// Moves the AdsMask sprite and the listed UIAnchors one step toward the banner, so it must be
    /// called repeatedly to settle. Each call blends the current value 60/40 toward the target: a
    /// mask height of 0 with a 100-unit banner goes to 40, then 64, then 78. "UI Root" must exist,
    /// and each path must resolve to a child that has a UIAnchor.
    /// </summary>
    public static void SetUIAnchorOffsetByAds(string[] anchorGoPaths)
    {
        bool show = IsAdsReallyVisible();

        GameObject uiRoot = GameObject.Find("UI Root");
        Transform trans = uiRoot.transform;
        GameObject maskGo = null;
        Transform _maskTrans = trans.Find("AdsMask");
        if (_maskTrans)
        {
            maskGo = _maskTrans.gameObject;
        }

        float offsetY = 0;
        if (show)
        {
            AdsPosition adsPos = GetAdsLastPos();
            Vector2 sizeOffset = GetAdsRealSizeNgui();

            // The mask is created from its prefab the first time a banner is visible; later calls
            // reuse the child named AdsMask.
            if (!maskGo)
            {
                maskGo = NGUITools.AddChild(uiRoot, Resources.Load("UI/Base/Prefabs/AdsMask") as GameObject);
                maskGo.name = "AdsMask";
            }
            UIAnchor _anchor = maskGo.GetComponent<UIAnchor>();
            UISprite sprite = maskGo.GetComponent<UISprite>();

            sprite.SetDimensions(1536, (int)(sprite.height * 0.6f + 0.4f * sizeOffset.y));
            if (adsPos == AdsPosition.Bottom)
            {
                _anchor.side = UIAnchor.Side.Bottom;
                sprite.pivot = UIWidget.Pivot.Bottom;
            }
            else
            {
                _anchor.side = UIAnchor.Side.Top;
                sprite.pivot = UIWidget.Pivot.Top;
            }

            maskGo.SetActive(true);
            _anchor.enabled = true;

            Vector2 offsetSize = GetAdsRealSize();
            // The offset uses the pixel size, not the NGUI size used for the mask. A bottom banner
            // gives +height and a top banner gives -height.
            offsetY = -offsetSize.y;
            if (adsPos == AdsPosition.Bottom)
            {
                offsetY = -offsetY;
            }
        }
        else if (maskGo)
        {
            UISprite sprite = maskGo.GetComponent<UISprite>();
            UIAnchor _anchor = maskGo.GetComponent<UIAnchor>();
            // With no banner, the mask shrinks to 60% of its height on each call, e.g. 100, 60,
            // 36, until the int cast brings it to 0.
            sprite.SetDimensions(1536, (int)(sprite.height * 0.6f));
            _anchor.enabled = true;
        }

        foreach (string path in anchorGoPaths)
        {
            UIAnchor _anchor = trans.Find(path).GetComponent<UIAnchor>();
            // Only anchors not already at the target are moved, and each moves 40% of the way: 0
            // toward 50 gives 20, then 32, then 39.2.
            if (_anchor.pixelOffset.y != offsetY)
            {
                _anchor.pixelOffset.y = _anchor.pixelOffset.y * 0.6f + 0.4f * offsetY;
                _anchor.enabled = true;
            }
        }
    }

    /// <summary>
    /// Counts ShowChartBoost calls since the last ad was shown.
    /// </summary>
    private static int s_chartBoostCount = 0;

    public static void ShowChartBoost(bool forceCount = false, bool forceShow = false)
    {
        ChartBoostAddCounter();
        ChartBoostCheckCounterAndShow(forceCount, forceShow);
    }

    public static void ChartBoostAddCounter()
    {
        s_chartBoostCount++;
    }

    /// <summary>
    /// Shows an ad when the counter has reached exactly 3 or when forced, then resets the counter
    /// to 0. forceShow also overrides removed ads, while forceCount only skips the count. For
    /// example, three unforced ShowChartBoost calls count 1, 2 and 3, and the third one shows the
    /// ad.
    /// </summary>
    public static void ChartBoostCheckCounterAndShow(bool forceCount = false, bool forceShow = false)
    {
        if (WJUtils.IsAdsRemoved() && !forceShow)
        {
            return;
        }

        //every 3 showtime, we will show a chartboost

        if (s_chartBoostCount == 3 || forceCount || forceShow)
        {
            Debug.Log("show chart boost integration.");
            WJUtils.CallAction_Void(WJUtils.E_MULTI_ACTION.CHART_BOOST_INTEGRATION, "");
            s_chartBoostCount = 0;
        }
    }

    public static List<object> GetProductInfoList()
    {
        // A copy under the caches folder takes precedence over the one bundled in streaming
        // assets. The plist root must be an array for the cast to succeed.
        string pathInCache = WJUtils.GetCachesFolderPath() + "Data/Raw/" + "store/productInfo.plist";
        string pathInAsset = "store/productInfo.plist";

        if (File.Exists(pathInCache))
        {
            return (List<object>)PlistCS.Plist.readPlist(pathInCache);
        }

        string text = WJUtils.ReadStreamingAssetsFileAllText(pathInAsset);
        // The text is turned back into bytes with the platform's default encoding before parsing.
        return (List<object>)PlistCS.Plist.readPlist(Encoding.Default.GetBytes(text));
    }

    /// <summary>
    /// Scans the entries for a productID equal to iapId and returns its productPrice string; each
    /// entry must be a dictionary holding both keys. Returns "unknown" when nothing matches.
    /// </summary>
    public static string GetProductPriceByIapId(List<object> productInfoList, string iapId)
    {
        Dictionary<string, object> dic;
        foreach (object rawdata in productInfoList)
        {
            dic = rawdata as Dictionary<string, object>;
            if ((string)dic["productID"] == iapId)
            {
                return (string)dic["productPrice"];
            }
        }

        return "unknown";
    }

    /// <summary>
    /// Re-reads the plist on every call; when pricing several items, pass a list from
    /// GetProductInfoList to the other overload instead.
    /// </summary>
    public static string GetProductPriceByIapId(string iapId)
    {
        List<object> infoList = GetProductInfoList();
        return GetProductPriceByIapId(infoList, iapId);
    }

    /// <summary>
    /// An unknown key counts as owned. TorvilorGold items use only the flag stored in UserData, IAP
    /// items use only the purchase check, and any other payment type counts as owned if either one
    /// holds.
    /// </summary>
    public static bool IsItemOwned(string storeItemKey)
    {
        bool ret;

        StoreTemplate t = StoreTemplate.Tem(storeItemKey);
        if (t == null)
        {
            ret = true;
        }
        else if (t.PaymentTypes == "TorvilorGold")
        {
            ret = (bool)Singleton<UserData>.Instance.GetValue(storeItemKey, false);
        }
        else if (t.PaymentTypes == "IAP")
        {
            ret = IsInAppPurchased(t.IapId, true);
        }
        else
        {
            // The non-short-circuit | evaluates both checks even when the flag is already true.
            ret = ((bool)Singleton<UserData>.Instance.GetValue(storeItemKey, false)) |
            IsInAppPurchased(t.IapId, true);
        }

        return ret;
    }

    /// <summary>
    /// Records ownership in UserData only; IsItemOwned reads this flag for every payment type
    /// except IAP.
    /// </summary>
    public static void OwnedItem(string storeItemKey)
    {
        StoreTemplate t = StoreTemplate.Tem(storeItemKey);
        Singleton<UserData>.Instance.SetValue(storeItemKey, true);
    }

    /// <summary>
    /// Reuses the AudioSource at audioSourceIndex. When the object has too few sources, one new
    /// source is added, and it lands at the end of the list rather than at that index. A clip is
    /// picked at random from the template's colon-separated names under Audio/, volume falls off
    /// linearly between minDis and maxDis, and playback starts after delay seconds.
    /// </summary>
    public static void PlaySoundEffect3D(GameObject go, string soundKey, bool isloop, float minDis, float maxDis, float volume, float delay, int audioSourceIndex = 0)
    {
        AudioSource audioCom;
        AudioSource[] allCom = go.GetComponents<AudioSource>();
        if (allCom.Length <= audioSourceIndex)
        {
            audioCom = go.AddComponent<AudioSource>();
            audioCom.playOnAwake = false;
        }
        else
        {
            audioCom = allCom[audioSourceIndex];
        }

        SoundTemplate st;
        if (!SoundTemplate.Dic().TryGetValue(soundKey, out st))
        {
            Debug.Log("not found SoundEffect key:" + soundKey);
            return;
        }

        string[] names = st.Name.Split(':');
        audioCom.clip = Resources.Load<AudioClip>("Audio/" + names[WJUtils.RandomInt(names.Length)]);
        audioCom.loop = isloop;
        audioCom.volume = volume;
        audioCom.rolloffMode = AudioRolloffMode.Linear;
        audioCom.minDistance = minDis;
        audioCom.maxDistance = maxDis;
        audioCom.PlayDelayed(delay);
    }

    /// <summary>
    /// Uses the template's loop, volume and delay settings, with a fixed linear falloff range of 0
    /// to 120.
    /// </summary>
    public static void PlaySoundEffect3D(GameObject go, string soundKey, int audioSourceIndex = 0)
    {
        SoundTemplate st;
        if (!SoundTemplate.Dic().TryGetValue(soundKey, out st))
        {
            Debug.Log("not found SoundEffect key:" + soundKey);
            return;
        }

        PlaySoundEffect3D(go, soundKey, st.IsLoop, 0f, 120f, st.Volume, st.Delay, audioSourceIndex);
    }

    /// <summary>
    /// An index of -1 stops every AudioSource on the object; an index past the end is ignored.
    /// </summary>
    public static void StopSoundEffect3D(GameObject go, int audioSourceIndex = -1)
    {
        AudioSource[] allCom = go.GetComponents<AudioSource>();
        if (audioSourceIndex == -1)
        {
            foreach (AudioSource audioCom in allCom)
            {
                audioCom.Stop();
            }
        }
        else
        {
            if (audioSourceIndex < allCom.Length)
            {
                allCom[audioSourceIndex].Stop();
            }
        }
    }

    /// <summary>
    /// Returns the WJSound2D id, or -1 for an unknown key.
    /// </summary>
    public static int PlaySoundEffect(string soundKey)
    {
        SoundTemplate st;
        if (!SoundTemplate.Dic().TryGetValue(soundKey, out st))
        {
            Debug.Log("not found SoundEffect key:" + soundKey);
            return -1;
        }

        return PlaySoundEffect(soundKey, st.Delay, st.IsLoop, st.Volume, false, st);
    }


    /// <summary>
    /// One-shot sounds are not recorded in s_soundIds, so the key-based Stop, Pause and Resume
    /// calls cannot reach them.
    /// </summary>
    public static void PlaySoundEffectOneShot(string soundKey)
    {
        SoundTemplate st;
        if (!SoundTemplate.Dic().TryGetValue(soundKey, out st))
        {
            Debug.Log("not found SoundEffect key:" + soundKey);
            return;
        }

        PlaySoundEffect(soundKey, st.Delay, st.IsLoop, st.Volume, true, st);
    }

    /// <summary>
    /// Maps each sound key to the id of its most recent non-one-shot play. Replaying a key
    /// overwrites the id, so the key-based calls only reach the latest instance.
    /// </summary>
    private static Dictionary<string, int> s_soundIds = new Dictionary<string, int>();

    /// <summary>
    /// st may be passed in to skip a second table lookup. One clip name is chosen at random;
    /// Random.Range with int bounds excludes the upper bound, so every index is valid. An empty
    /// chosen name, as from a "::" gap, plays nothing and returns -1.
    /// </summary>
    public static int PlaySoundEffect(string soundKey, float delay, bool isLoop, float volume, bool bOneShot = false, SoundTemplate st = null)
    {
        int ret = -1;
        if (st == null)
        {
            if (!SoundTemplate.Dic().TryGetValue(soundKey, out st))
            {
                Debug.Log("not found SoundEffect key:" + soundKey);
                return -1;
            }
        }

        string[] names = st.Name.Split(':');

        if (names.Length == 0)
        {
            return -1;
        }

        string audioName = names[UnityEngine.Random.Range(0, names.Length)];

        if (audioName == string.Empty)
        {
            return -1;
        }

        if (bOneShot)
        {
            WJSound2D.PlayEffectOneShot("Audio/" + audioName, volume);
        }
        else
        {
            ret = WJSound2D.PlayEffect("Audio/" + audioName, isLoop, volume, delay);
            // A failed play returns -1 and leaves any earlier id for the key in place.
            if (ret != -1)
            {
                if (s_soundIds.ContainsKey(soundKey))
                {
                    s_soundIds[soundKey] = ret;
                }
                else
                {
                    s_soundIds.Add(soundKey, ret);
                }
            }
        }

        return ret;
    }

    public static void StopSoundEffect(string soundKey)
    {
        if (s_soundIds.ContainsKey(soundKey))
        {
            StopSoundEffect(s_soundIds[soundKey]);
        }
    }

    public static void StopSoundEffect(int soundId)
    {
        WJSound2D.StopEffect(soundId);
    }

    /// <summary>
    /// Returns false when the key has never been played without one-shot.
    /// </summary>
    public static bool IsPlaySoundEffect(string soundKey)
    {
        bool ret = false;

        if (s_soundIds.ContainsKey(soundKey))
        {
            ret = IsPlaySoundEffect(s_soundIds[soundKey]);
        }

        return ret;
    }

    public static bool IsPlaySoundEffect(int soundId)
    {
        return WJSound2D.IsPlaying(soundId);
    }

    public static void PauseEffect(int soundId)
    {
        WJSound2D.PauseEffect(soundId);
    }

    public static void PauseEffect(string soundKey)
    {
        if (s_soundIds.ContainsKey(soundKey))
        {
            PauseEffect(s_soundIds[soundKey]);
        }
    }

    public static void ResumeEffect(int soundId)
    {
        WJSound2D.ResumeEffect(soundId);
    }

    public static void ResumeEffect(string soundKey)
    {
        if (s_soundIds.ContainsKey(soundKey))
        {
            ResumeEffect(s_soundIds[soundKey]);
        }
    }

    /// <summary>
    /// When set, IsChristmasDay returns true without checking dates.
    /// </summary>
    public static bool ForceChristmasDay = false;
    /// <summary>
    /// The default window runs from December 8 to January 5; SetChristmasDay replaces all four
    /// values together or none of them.
    /// </summary>
    private static int ChristmasDayStartMonth = 12;
    private static int ChristmasDayStartDay = 8;
    private static int ChristmasDayEndMonth = 1;
    private static int ChristmasDayEndDay = 5;

    /// <summary>
    /// Reapplies the window saved in UserData on each call, then tests today against that window in
    /// the current year. If the start month is after the end month, the window wraps over the new
    /// year, and a date is inside unless it falls strictly between end and start. With the default
    /// window, December 20 is inside and March 1 is outside.
    /// </summary>
    public static bool IsChristmasDay()
    {
        if (ForceChristmasDay)
        {
            return true;
        }

        string text = (string)Singleton<UserData>.Instance.GetValue("ChristmasDay", string.Empty);
        if (text != string.Empty)
        {
            SetChristmasDay(text);
        }

        DateTime now = DateTime.Now;
        if (ChristmasDayStartMonth <= ChristmasDayEndMonth)
        {
            // For a same-year window, the date must lie between the start at midnight and the end
            // at 23:59:59, both inclusive.
            DateTime start = new DateTime(now.Year, ChristmasDayStartMonth, ChristmasDayStartDay, 0, 0, 0);
            DateTime end = new DateTime(now.Year, ChristmasDayEndMonth, ChristmasDayEndDay, 23, 59, 59);
            return start <= now && now <= end;
        }
        else
        {
            DateTime start = new DateTime(now.Year, ChristmasDayStartMonth, ChristmasDayStartDay, 0, 0, 0);
            DateTime end = new DateTime(now.Year, ChristmasDayEndMonth, ChristmasDayEndDay, 23, 59, 59);
            return !(end < now && now < start);
        }
    }

    /// <summary>
    /// Expects text like "1208-0105", read as a start MMDD and an end MMDD; only the first four
    /// characters of the first two dash-separated parts are used. Any missing, non-numeric or
    /// out-of-range part leaves the current window unchanged.
    /// </summary>
    public static void SetChristmasDay(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        string[] sp = text.Split('-');
        if (sp.Length < 2 || sp[0].Length < 4 || sp[1].Length < 4)
        {
            return;
        }

        int startMonth, startDay, endMonth, endDay;
        if (!int.TryParse(sp[0].Substring(0, 2), out startMonth) ||
            !int.TryParse(sp[0].Substring(2, 2), out startDay) ||
            !int.TryParse(sp[1].Substring(0, 2), out endMonth) ||
            !int.TryParse(sp[1].Substring(2, 2), out endDay))
        {
            return;
        }

        int year = DateTime.Now.Year;
        // Validity is checked against the current year, so 0229 is accepted only in a leap year.
        if (!IsValidMonthDay(year, startMonth, startDay) || !IsValidMonthDay(year, endMonth, endDay))
        {
            return;
        }

        ChristmasDayStartMonth = startMonth;
        ChristmasDayStartDay = startDay;
        ChristmasDayEndMonth = endMonth;
        ChristmasDayEndDay = endDay;
    }

    private static bool IsValidMonthDay(int year, int month, int day)
    {
        // The month test comes first, so DaysInMonth, which throws for a month outside 1 to 12, is
        // only reached with a valid month.
        return month >= 1 && month <= 12 && day >= 1 && day <= DateTime.DaysInMonth(year, month);
    }

    /// <summary>
    /// Sends analytics events through WJUtils with per-type filtering; UserData counters keep that
    /// filtering across launches.
    /// </summary>
    public static void UmengEvent(UmengEventType type, string param = "", PageNumber page = PageNumber.None)
    {
        switch (type)
        {
            case UmengEventType.useCamera:
            case UmengEventType.storeOpen:
                WJUtils.UmengEvent(type.ToString(), param);
                break;
            case UmengEventType.playGame:
            case UmengEventType.exitGame:
            case UmengEventType.enterGame:
                // Game events are sent only when a page is given, and are named by QueryGameName.
                if (page != PageNumber.None && (int)page != 0)
                {
                    WJUtils.UmengEvent(type.ToString(), QueryGameName(page));
                }
                break;
            case UmengEventType.starGet:
                // Counts stars per game and reports only the first three, e.g. "Burger_1" to
                // "Burger_3"; after that the counter stops advancing.
                int count = (int)Singleton<UserData>.Instance.GetValue("starGet" + QueryGameName(page), 0);
                count++;
                if (count <= 3)
                {
                    WJUtils.UmengEvent(type.ToString(), QueryGameName(page) + "_" + count.ToString());
                    Singleton<UserData>.Instance.SetValue("starGet" + QueryGameName(page), count);
                }
                break;
            case UmengEventType.decorateBuy:
                int ownedGoldItemCount = 0;
                foreach (KeyValuePair<string, StoreTemplate> pair in StoreTemplate.Dic())
                {
                    // Reports how many TorvilorGold items are owned, but only for counts from 1 to
                    // 18.
                    if (pair.Value.PaymentTypes == "TorvilorGold" && Common.IsItemOwned(pair.Key))
                    {
                        ownedGoldItemCount++;
                    }
                }
                if (ownedGoldItemCount >= 1 && ownedGoldItemCount <= 18)
                {
                    WJUtils.UmengEvent(type.ToString(), ownedGoldItemCount.ToString());
                }
                break;
            case UmengEventType.touchChr:
                int touchCount = (int)Singleton<UserData>.Instance.GetValue("touchChrCount", 0);
                touchCount++;
                // Counts touches up to 50 and reports only at 1 to 5, 10, 20, 30 and 50; past 50
                // the counter is no longer saved.
                if (touchCount <= 50)
                {
                    if (touchCount == 1 || touchCount == 2 || touchCount == 3 || touchCount == 4 || touchCount == 5
                        || touchCount == 10 || touchCount == 20 || touchCount == 30 || touchCount == 50)
                    {
                        WJUtils.UmengEvent(type.ToString(), touchCount.ToString());
                    }
                    Singleton<UserData>.Instance.SetValue("touchChrCount", touchCount);
                }
                break;
        }
    }

    /// <summary>
    /// Pages P001 to P009 map to game names. Any other page gives an empty name, so star counting
    /// for such a page uses the bare key "starGet".
    /// </summary>
    private static string QueryGameName(PageNumber page)
    {
        string gameName = string.Empty;
        if (page == PageNumber.P001)
        {
            gameName = "Burger";
        }
        else if (page == PageNumber.P002)
        {
            gameName = "Hot Dog";
        }
        else if (page == PageNumber.P003)
        {
            gameName = "Juice";
        }
        else if (page == PageNumber.P004)
        {
            gameName = "Popcorn";
        }
        else if (page == PageNumber.P005)
        {
            gameName = "Fried Chicken";
        }
        else if (page == PageNumber.P006)
        {
            gameName = "Ice Cream";
        }
        else if (page == PageNumber.P007)
        {
            gameName = "BBQ";
        }
        else if (page == PageNumber.P008)
        {
            gameName = "Chocolate";
        }
        else if (page == PageNumber.P009)
        {
            gameName = "Cake";
        }
        return gameName;
    }
}
