// Stand-in for the maker's SDK (WJ/LB library): WJUtils. Scene helpers are real; the device services (ads, billing, more games,
// rating, analytics, mail, capture) answer as a device with no network would and log one line each. Billing answers unpaid.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class WJUtils
{
    public enum E_MULTI_ACTION
    {
        CHART_BOOST_INTEGRATION,
        SHOW_FREE_APP_NEW
    }

    public delegate void InAppCallback(int callbackTag, string callbackValue);
    public delegate void GetFreeRewardVideoDelegate(string key, int rewarded);

    public static event GetFreeRewardVideoDelegate OnGetFreeRewardVideoCallback;
    public static event GetFreeRewardVideoDelegate OnGetFreeRewardVideoClose;

    private static readonly HashSet<string> s_purchased = new HashSet<string>();

    // ---------- scene helpers ----------

    public static GameObject FindGameObjectByName(GameObject root, string name)
    {
        if (root == null) return null;
        Transform t = root.transform.Find(name);
        return t != null ? t.gameObject : null;
    }

    public static GameObject FindGameObjectByNameInAllChildren(GameObject root, string name)
    {
        if (root == null) return null;
        // A direct child first, then each child's subtree (P004 finds MachineScoop/02 beside MachineScoop/01/02).
        GameObject direct = FindGameObjectByName(root, name);
        if (direct != null) return direct;
        foreach (Transform child in root.transform)
        {
            GameObject found = FindGameObjectByNameInAllChildren(child.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>Screen pixels to NGUI units, by the active UIRoot's pixel size.</summary>
    public static Vector3 Pixel2Ngui(Vector3 pixel)
    {
        UIRoot root = WJNGUITools.GetActiveUIRoot();
        return root != null ? pixel * root.pixelSizeAdjustment : pixel;
    }

    public static bool IsScreenPointHitGameObject(Vector3 point, GameObject go, Camera camera)
    {
        return IsScreenPointHitGameObject(point, go, camera, false);
    }

    /// <summary>Does the screen point (in NGUI units when isNguiPoint) fall on the object's BoxCollider as the camera sees it.</summary>
    public static bool IsScreenPointHitGameObject(Vector3 point, GameObject go, Camera camera, bool isNguiPoint)
    {
        BoxCollider box = go != null ? go.GetComponent<BoxCollider>() : null;
        if (box == null || camera == null) return false;
        if (isNguiPoint)
        {
            UIRoot root = WJNGUITools.GetActiveUIRoot();
            if (root != null) point = point / root.pixelSizeAdjustment;
        }
        float distance;
        return box.bounds.IntersectRay(camera.ScreenPointToRay(point), out distance);
    }

    public static int RandomInt(int max) { return Random.Range(0, max); }

    public static string ReadStreamingAssetsFileAllText(string path)
    {
        return File.ReadAllText(Path.Combine(Application.streamingAssetsPath, path));
    }

    public static string GetCachesFolderPath()
    {
        string path = Path.Combine(Application.persistentDataPath, "Caches");
        Directory.CreateDirectory(path);
        return path + Path.DirectorySeparatorChar;
    }

    public static string GetThisAppVerName() { return "1.0"; }

    // ---------- billing: unpaid unless a test marks an id bought ----------

    /// <summary>For a test only: marks an id as bought on this device.</summary>
    public static void MarkPurchasedForTest(string iapId) { s_purchased.Add(iapId); }

    /// <summary>For a test only: forgets what MarkPurchasedForTest marked.</summary>
    public static void ClearPurchasesForTest() { s_purchased.Clear(); }

    public static bool IsInAppPurchased(string iapId, string iapId2)
    {
        return (!string.IsNullOrEmpty(iapId) && s_purchased.Contains(iapId)) || (!string.IsNullOrEmpty(iapId2) && s_purchased.Contains(iapId2));
    }

    public static void InAppPurchase(int tag, string iapId, InAppCallback callback)
    {
        Debug.Log("WJUtils.InAppPurchase: " + iapId + ": not bought");
    }

    public static void InAppRestore(int tag, InAppCallback callback)
    {
        Debug.Log("WJUtils.InAppRestore: nothing to restore");
    }

    public static void SetIapDisabled(bool disabled) { Debug.Log("WJUtils.SetIapDisabled: " + disabled); }

    // ---------- reward video: never ready ----------

    public static bool IsGetFreeRewardVideoReady() { return false; }

    public static void PlayGetFreeRewardVideo(string key) { Debug.Log("WJUtils.PlayGetFreeRewardVideo: " + key + ": no video"); }

    public static bool IsGetFreeUnlocked(string key) { return (bool)UserData.Instance.GetValue(key + "_video_done", false); }

    public static void SetGetFreeUnlocked(string key, bool unlocked) { UserData.Instance.SetValue(key + "_video_done", unlocked); }

    // ---------- plain device services ----------

    public static void Start(string packageName, string appKey) { Debug.Log("WJUtils.Start: " + packageName); }
    public static void ShowAds(string adsId, char size, int x, int y) { Debug.Log("WJUtils.ShowAds"); }
    public static void HideAds() { Debug.Log("WJUtils.HideAds"); }
    public static bool IsAdsVisible() { return false; }
    public static bool IsAdsReallyVisible() { return false; }
    public static Vector2 GetAdsRealSize(char size) { return Vector2.zero; }
    public static bool IsAdsRemoved() { return false; }
    public static void PrepareAdsFullScreen(string adsId) { Debug.Log("WJUtils.PrepareAdsFullScreen"); }
    public static bool IsMoreGameEnabled() { return false; }
    public static void ShowMoreGameDialog(string appId, string url) { Debug.Log("WJUtils.ShowMoreGameDialog"); }

    public static void ShowMoreGameButton(int x, int y, int width, int height, string appId, string url, char size, bool animated)
    {
        Debug.Log("WJUtils.ShowMoreGameButton");
    }

    public static void HideMoreGameButton() { Debug.Log("WJUtils.HideMoreGameButton"); }
    public static void UpdateMoreGameData(string appId) { Debug.Log("WJUtils.UpdateMoreGameData"); }
    public static void PromptForRating(string title, string message, string url, bool again) { Debug.Log("WJUtils.PromptForRating"); }
    public static void CheckRatingOnStartup(string title, string message, string url) { Debug.Log("WJUtils.CheckRatingOnStartup"); }
    public static void ShowChartboostOnPlayButton(bool show) { Debug.Log("WJUtils.ShowChartboostOnPlayButton"); }
    public static void UmengEvent(string eventId, string value) { Debug.Log("WJUtils.UmengEvent: " + eventId + " " + value); }
    public static void GameCenterShowLeaderBoard() { Debug.Log("WJUtils.GameCenterShowLeaderBoard"); }
    public static void OpenURL(string url) { Debug.Log("WJUtils.OpenURL: " + url); }
    public static void SendEMail(string mail) { Debug.Log("WJUtils.SendEMail: " + mail); }
    public static void ShowForParentDialog(string appId, string url) { Debug.Log("WJUtils.ShowForParentDialog: " + url); }
    public static void CallAction_Void(int action, string param) { Debug.Log("WJUtils.CallAction_Void: " + action); }
    public static void CallAction_Void(E_MULTI_ACTION action, string param) { Debug.Log("WJUtils.CallAction_Void: " + action); }
    public static Texture2D CaptureScreen() { return new Texture2D(Screen.width, Screen.height); }
    public static void AppendWatermarkBegin(GameObject watermark) { }
    public static Texture2D AppendWatermark(GameObject watermark) { return new Texture2D(Screen.width, Screen.height); }
}
