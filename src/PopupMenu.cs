/*
 * Connects the shared LBPopupMenu to this scene. On Start it hooks the menu's open and close
 * events and the store purchase callback, removes buttons that do not apply and builds a dimming
 * mask behind the menu. Opening fades the mask to 30% black, touching the mask closes the menu,
 * and closing fades the mask out and deactivates it. Button clicks arrive through OnPopupMenuClick
 * and are routed by button name to a sound, a dialog or the public events.
 */
using UnityEngine;
using Holoville.HOTween;

public class PopupMenu : MonoBehaviour
{
    protected DragObject mMask;

    public delegate void EventGoHome();
    public delegate void EventTakePhoto();
    public delegate void EventPurchased();
    public delegate void EventMenuOpen();
    public delegate void EventMenuClose();

    public event EventGoHome OnClickGoHome;
    public event EventTakePhoto OnClickTakePhoto;
    public event EventPurchased OnPurchased;
    public event EventMenuOpen OnMenuOpen;
    public event EventMenuClose OnMenuClose;

    void Start()
    {
        Store.OnStorePurchasedCallback += OnStoreCallback;

        LBPopupMenu.Current.OnCloseMenu += OnClosePopupMenu;
        LBPopupMenu.Current.OnOpenMenu += OnOpenPopupMenu;

        // 默认按钮定制
        LBPopupMenu.Current.RemoveButton("icon_gamecenter");

        CreateMaskSprite();

        // The store button is removed once everything has been bought, and the more-games button
        // is removed when that feature is disabled.
        if (Common.IsInAppPurchasedAll())
        {
            LBPopupMenu.Current.RemoveButton("but_store");
        }
        //增加初版没有 更多游戏图标
        if (!WJUtils.IsMoreGameEnabled())
        {
            LBPopupMenu.Current.RemoveButton("but_mgame");
        }
    }

    void OnDestroy()
    {
        Store.OnStorePurchasedCallback -= OnStoreCallback;
    }

    void CreateMaskSprite()
    {
        // The "none" sprite from the menu atlas is stretched to 2999 x 2999 with alpha 0, so once
        // active it covers the screen behind the buttons.
        UISprite sprite = NGUITools.AddSprite(gameObject, LBPopupMenu.Current.ButtonAtlas, "none");
        sprite.depth = LBPopupMenu.Current.ButtonDepth - 50;　//　确保一定在最底部
        sprite.color = new Color(0, 0, 0, 0);
        mMask = sprite.gameObject.AddComponent<DragObject>();
        mMask.NoTouchEffect = true;
        mMask.CanDragMove = false;
        mMask.TouchIncreaseZorder = 0;
        mMask.transform.localScale = new Vector3(2999, 2999, 1);
        // The mask starts inactive and disabled; OnOpenPopupMenu turns both on.
        mMask.gameObject.SetActive(false);
        mMask.enabled = false;
        mMask.OnTouchBegin += OnTouchMaskSprite;
    }

    bool OnTouchMaskSprite(DragObject sender)
    {
        LBPopupMenu.Current.CloseMenu(true);
        mMask.RemoveEventFocus();
        return true;
    }

    void OnOpenPopupMenu()
    {
        mMask.enabled = true;
        mMask.gameObject.SetActive(true);
        
        UISprite sprite = mMask.GetComponent<UISprite>();
        
        // Killing tweens on the sprite first matters when the menu reopens during a close fade.
        // Otherwise that fade's OnComplete could deactivate the mask just after it was shown.
        HOTween.Kill(sprite);
        TweenParms parms = new TweenParms();
        parms.Prop("color", new Color(0, 0, 0, 0.3f));
        HOTween.To(sprite, 0.3f, parms);

        if (OnMenuOpen != null)
        {
            OnMenuOpen();
        }
    }

    void OnClosePopupMenu()
    {
        UISprite sprite = mMask.GetComponent<UISprite>();

        HOTween.Kill(sprite);
        TweenParms parms = new TweenParms();
        parms.Prop("color", new Color(0, 0, 0, 0.0f));
        // Deactivation waits until the fade has finished, so the dimming visibly fades out before
        // the mask disappears.
        parms.OnComplete(delegate() 
        {
            mMask.enabled = false;
            mMask.gameObject.SetActive(false);
        });

        HOTween.To(sprite, 0.3f, parms);

        if (OnMenuClose != null)
        {
            OnMenuClose();
        }
    }

    void OnStoreCallback()
    {
        if (OnPurchased != null)
        {
            OnPurchased();
        }
    }

    public void OnPopupMenuClick(LBPopupMenu popupMenu)
    {
        // 总的页面
        string name = UIButton.current.name;

        if (name == "but_pic") 
		{
            WJSound2D.PlayEffectOneShot("Audio/2d/camera", 1f);

            if (OnClickTakePhoto != null)
            {
                OnClickTakePhoto();
            }
        }
        else if (name == "but_home") 
        {
            if (OnClickGoHome != null)
            {
                OnClickGoHome();
            }
        }

        // This second chain handles buttons that act on their own without raising events. Its
        // names differ from the first chain's, so each click triggers at most one action.
        if (name == "but_store") 
        {
        }
        else if (name == "but_mgame") 
        {
            WJUtils.ShowMoreGameDialog(
                "YOUR_MORE_GAMES_APP_ID", 
                "market://search?q=libiitech&c=apps"
            );
        }
        else if (name == "but_info") 
        {
            InfoDialog.ShowDialog();
        }
        else if (name == "but_app") 
        {
            WJUtils.PromptForRating(
                string.Empty,
                "If you like this game please rate it to keep free updates coming. Thanks!", 
                "https://play.google.com/store/apps/details?id=com.torvilor.petfoodcarnival",
                false
            );
        }
        else if (name == "but_gamecenter") 
        {
            WJUtils.GameCenterShowLeaderBoard();
        }
    }
}
