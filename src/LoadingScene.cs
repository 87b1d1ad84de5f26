/*
 * Drives a fading loading overlay that moves the game from one scene to another. GotoScene stores
 * the target in a static field and adds the loading scene additively. The overlay survives scene
 * changes and fades in, then swaps to an empty scene that frees resources. It then loads the
 * target asynchronously while polling progress. Once loading is done and at least LOADING_MIN_TIME
 * has passed, it fades out, destroys itself and clears PBase.IsLoading.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LoadingScene : MonoBehaviour
{
	private const float FADE_TIME = 1.0f;			// 场景闪入，闪出的时间
	private const float LOADING_MIN_TIME = 0.6f;		// 加载的最短时间

	public GameObject SpriteBg;
	public UISprite SpriteLoading;
	public UISprite SpriteLogo;
	public UILabel LabelTips;

	private static string ToNextScene = string.Empty;
	public static void GotoScene(string toSceneKey)
	{
		ToNextScene = toSceneKey;
		PBase.IsLoading = true;

		Application.LoadLevelAdditive("LoadingScene");
		GameObject library = GameObject.Find("_LBLibraryUnity_");
		if(library != null)
		{
			library.transform.parent = null;
		}
	}

	void Awake()
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.alpha = 0.0f;
	}

	void Start()
	{
		// LoadNextScene replaces the whole scene, so without this the overlay would be destroyed
		// along with the old scene before it could finish.
		DontDestroyOnLoad(gameObject);

		UIPanel panel = gameObject.GetComponent<UIPanel>();
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("alpha", 1.0f);
		tweenParms.OnComplete(LoadNextScene);
		HOTween.To(panel, FADE_TIME, tweenParms);
	}

	private float m_startLoadingTime;
	private void LoadNextScene()
	{
		m_startLoadingTime = Time.realtimeSinceStartup;

		// 加场景之间的空白场景，为了释放资源
		Application.LoadLevel("LoadingBlankScene");
		// The 0.3 second delay gives the blank scene time to start, and so to release assets,
		// before the target begins loading.
		Invoke("LoadNextSceneAsync",0.3f);
	}

	private AsyncOperation m_asyncLoading;
	private void LoadNextSceneAsync()
	{
		Debug.Log("Start Load Scene Async.");
		// With an empty target, no load starts and CheckLoadProgress is never scheduled. Clearing
		// the target after starting means a repeated call loads nothing until GotoScene sets a new
		// one.
		if(ToNextScene != string.Empty)
		{
			m_asyncLoading = Application.LoadLevelAsync(ToNextScene);
			InvokeRepeating("CheckLoadProgress",0.1f,0.1f);
			ToNextScene = string.Empty;
		}
	}

	private void CheckLoadProgress()
	{
		if(m_asyncLoading.isDone)
		{
			Debug.Log("Loading Scene Async Done.");
			CancelInvoke("CheckLoadProgress");
			// The minimum time is counted from the blank-scene switch. An elapsed 0.4 s gives a
			// 0.2 s wait, while an elapsed 1.0 s gives -0.4, which is clamped to 0.
			float waittime = LOADING_MIN_TIME - (Time.realtimeSinceStartup - m_startLoadingTime);
			if(waittime < 0.0f)
			{
				waittime = 0.0f;
			}

			Invoke("LoadComplete",waittime);
		}
		else
		{
			Debug.Log("Loading Scene Async:" + m_asyncLoading.progress);
		}
	}

	private void LoadComplete()
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("alpha", 0.0f);
		tweenParms.OnComplete(ReleaseSelf);
		HOTween.To(panel, FADE_TIME, tweenParms);
	}

	private void ReleaseSelf()
	{
		DestroyImmediate(gameObject,true);
		PBase.IsLoading = false;
	}
}
