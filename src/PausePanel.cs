/*
 * Shows a pause box under the scene's "UI Root" and reports which of its three buttons was pressed
 * through caller-supplied callbacks. ShowPanel loads the PauseBox prefab, subscribes the callbacks
 * to its events and plays the pop-in. When the pop-in's alpha tween ends, a dim mask fades in.
 * OnButtonClick invokes the matching callback and then, depending on the button, destroys the box,
 * plays Hide, or only locks the buttons.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// 暂停面板
/// </summary>
public class PausePanel : MonoBehaviour
{
    public UIButton Photo, Resume,Home;
    public UISprite Mask;

	/// <summary>
	/// 使用回掉方式处理
	/// </summary>
    public static void ShowPanel(EventClickButton onclickphoto, EventClickButton onclickresume, EventClickButton onclickhome)
    {
        // A GameObject named "UI Root" must exist, and the prefab must carry a PausePanel
        // component, or the following lines throw.
        GameObject panel = GameObject.Find("UI Root");
        GameObject box = NGUITools.AddChild(panel, Resources.Load("UI/Common/Prefabs/PauseBox") as GameObject);

        var pause = box.GetComponent<PausePanel>();
        pause.OnClickHome += onclickhome;
        pause.OnClickPhoto += onclickphoto;
        pause.OnClickResume += onclickresume;

        pause.Show();
    }

    public void Show()
    {
        // Content starts at 1% scale and alpha and grows to full over 0.4 s. The mask is only set
        // up in the alpha tween's OnComplete, so the dim background reaches 0.4 alpha 0.3 s after
        // the box has appeared.
        UIWidget content = WJUtils.FindGameObjectByName(gameObject,"Content").GetComponent<UIWidget>();
        content.alpha = 0.01f;
        content.transform.localScale = Vector3.one * 0.01f;

        TweenParms tp = new TweenParms();
        tp.Prop("localScale", Vector3.one);
        tp.Ease(EaseType.EaseInOutBack);
        HOTween.To(content.transform, 0.4f, tp);

        tp = new TweenParms();
        tp.Prop("alpha", 1.0f);
        tp.Ease(EaseType.EaseInOutBack);
        tp.OnComplete(() => 
        {
            Mask.alpha = 0.01f;
            tp = new TweenParms();
            tp.Prop("alpha", 0.4f);
            HOTween.To(Mask, 0.3f, tp);
        });
        HOTween.To(content,0.4f,tp);

        Common.PlaySoundEffect("general:003");
    }

    public void Hide()
    {
        Common.PlaySoundEffect("general:004");

        // Colliders are turned off first so no button can be pressed again while the fade-out
        // runs. The object is destroyed when the 0.4 s content alpha tween completes.
        SetButtonEnabled(false);

        TweenParms tp = new TweenParms();
        tp.Prop("alpha", 0.001f);
        HOTween.To(Mask, 0.3f, tp);

        UIWidget content = WJUtils.FindGameObjectByName(gameObject, "Content").GetComponent<UIWidget>();

        tp = new TweenParms();
        tp.Prop("localScale", Vector3.one * 0.01f);
        tp.Ease(EaseType.EaseInOutBack);
        HOTween.To(content.transform, 0.4f, tp);

        tp = new TweenParms();
        tp.Prop("alpha", 0.01f);
        tp.Ease(EaseType.EaseInOutBack);
        tp.OnComplete(()=>
        {
            Destroy(gameObject);
        });
        HOTween.To(content, 0.4f, tp);
    }

    #region 回掉
    // 回掉
    public delegate void EventClickButton();
    /// <summary>
    /// Each event may have no subscribers; OnButtonClick checks for null before invoking.
    /// </summary>
    public event EventClickButton OnClickPhoto;
    public event EventClickButton OnClickResume;
    public event EventClickButton OnClickHome;
    #endregion

    public void OnButtonClick()
    {
        // The clicked button is identified by comparing its GameObject name with Photo, Resume and
        // Home, in that order. Buttons that share a name would all route to the first match.
        string btnName = UIButton.current.name;
        Common.PlaySoundEffect("general:001");

        if (btnName == Photo.gameObject.name)
        {
            if (OnClickPhoto != null)
                OnClickPhoto();

            // Photo removes the box at once, with no fade-out.
            Destroy(gameObject);
        }
        else if (btnName == Resume.gameObject.name)
        {
            if (OnClickResume != null) OnClickResume();

            Hide();
        }
        else if (btnName == Home.gameObject.name)
        {
            if (OnClickHome != null) OnClickHome();

            // Home leaves the box on screen with its buttons locked; the callback is expected to
            // take over.
            SetButtonEnabled(false);
        }
    }

    /// <summary>
    /// Toggles the colliders of all three buttons together; this class only ever calls it with
    /// false.
    /// </summary>
    void SetButtonEnabled(bool b)
    {
        Photo.collider.enabled = b;
        Resume.collider.enabled = b;
        Home.collider.enabled = b;
    }
}
