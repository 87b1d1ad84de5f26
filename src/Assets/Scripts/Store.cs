/*
 * Builds and runs the store dialog: a house page and a decoration page of item cards, plus
 * buy-all, restore and close buttons. ShowDialog adds the prefab under the screen-center root and
 * stores the close and shown callbacks. Start then subscribes to reward-video events, creates the
 * items, picks the page from the static ShowPageType, and opens the dialog after 0.1 s. Items
 * report gold payments, in-app purchases and selections back through events; after an ownership
 * change the dialog refreshes its header and items and raises the static OnStorePurchasedCallback.
 * Hide reverses the opening, brings ads back if they were showing, calls OnClose and destroys the
 * dialog.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Store : MonoBehaviour 
{
	public enum CurrentPgButton {None, House, Decorate};

	public delegate void EventStore();
	public delegate void EventStorePurchasedCallback();

	/// <summary>
	/// Static, so once the decoration tab has been opened the hand hint stays hidden for later
	/// store dialogs in the same run.
	/// </summary>
	public static bool NeedShowHandHint = true;
	
	/// <summary>
	/// Static page used by Start of each new dialog; callers can set it before ShowDialog.
	/// </summary>
	public static CurrentPgButton ShowPageType = CurrentPgButton.House;	
	public static event EventStorePurchasedCallback OnStorePurchasedCallback;

	/// <summary>
	/// Tags passed to purchase and restore calls and handed back to OnIapCallback to tell the two
	/// results apart.
	/// </summary>
	private const int RESTORE_TAG = 9001;
	private const int PURCHASED_TAG = 9002;
	
	public UIButton RestoreBut;
	public UIButton CloseBut;
	
	public UIButton BuyallBut;
	public UIButton RemoveAdsBut;
	public UILabel BuyallPrice;
	public UISprite Mask;
	public UISprite OwnedIcon;
		
	public GameObject ItemTemplate;
	
	public UILabel AdsPrice;

	public TweenAlpha HintHand;

	public UIWidget BtnDecorateType;
	public UIWidget BtnDecorateTypeSeleted;
	
	public UIPanel DecorateTypeContent;	

	public UIPanel HouseTypeContent;
	public UIWidget BtnHouseType;
	public UIWidget BtnHouseTypeSeleted;

	public EventStore OnClose;
	public EventStore OnShowed;

	protected bool mIsAdsVisible = false;

	/// <summary>
	/// Starts at None so the first RefreshPgButton call in Start is not skipped by its same-page
	/// check.
	/// </summary>
	protected CurrentPgButton mPgButton = CurrentPgButton.None;

	protected List<StoreItem> mHouseItems = new List<StoreItem>();
	protected List<StoreItem> mDecItems = new List<StoreItem>();

	public static void ShowDialog(EventStore onclose, EventStore onshowed, float delay = 0)
	{
		GameObject rootUI = GameObject.Find("UI Root/Screen_Center");

		GameObject go = NGUITools.AddChild(rootUI, Resources.Load("UI/Common/Prefabs/Store") as GameObject);
		go.name = "Store";
		Store store = go.GetComponent<Store>();
		// Falls back to adding the component when the prefab has none.
		if (store == null)
			store = go.AddComponent<Store>();

		store.OnClose = onclose;
		store.OnShowed = onshowed;
	}

	void Awake()
	{
		Mask.alpha = 0;
		// The restore button stays hidden; RefreshMainPage only toggles its enabled state.
		RestoreBut.gameObject.SetActive(false);
	}

	void Start()
	{
		WJUtils.OnGetFreeRewardVideoCallback += OnGetFreeRewardVideoCallback;
		WJUtils.OnGetFreeRewardVideoClose += OnGetFreeRewardVideoClose;

		InitDecorationType();
		
		InitHouseType();

		// Items and header are built before the page is chosen, so the page fades in with its
		// content filled.
		RefreshMainPage();

		RefreshPgButton(ShowPageType);	

		if (!NeedShowHandHint)
			HintHand.gameObject.SetActive(false);

		Show(0.1f);
	}

	void OnDestroy()
	{
		WJUtils.OnGetFreeRewardVideoCallback -= OnGetFreeRewardVideoCallback;
		WJUtils.OnGetFreeRewardVideoClose -= OnGetFreeRewardVideoClose;
	}

	public void Show(float delay)
	{
		// Content stays hidden until DoShow runs; Invoke finds DoShow by its name, so renaming it
		// breaks the delayed open.
		WJUtils.FindGameObjectByName(gameObject, "Content").SetActive(false);
	
		if (delay > 0)
			Invoke("DoShow", delay);
		else
			DoShow();
	}
	public void DoShow()
	{		
		Common.PlaySoundEffect("general:003");

		WJUtils.FindGameObjectByName(gameObject, "Content").SetActive(true);
		
		// Remembers whether ads were showing so Hide can restore them with ShowAdsLastPos.
		mIsAdsVisible = WJUtils.IsAdsVisible();
		if (mIsAdsVisible)
			WJUtils.HideAds();	

		WJAction.ActionShowDialog(WJUtils.FindGameObjectByName(gameObject, "Content"), WJAction.DialogAnimationType.ScaleEaseBack,
			delegate(GameObject go) {
				if (mIsAdsVisible)
					WJUtils.HideAds();

				// The mask fades to 0.5 only after the open animation ends, and OnShowed fires
				// after that.
				TweenParms parm =  new TweenParms();
				parm.Prop("alpha", 0.5f);
				HOTween.To(Mask, 0.3f, parm);

				if (OnShowed != null)
					OnShowed();
			});	
	}

	public void Hide()
	{
		TweenParms para = new TweenParms();
		para.Prop("alpha", 0.01f);
		HOTween.To(Mask, 0.3f, para);

		MainThumb.HideThumb();

		WJAction.ActionHideDialog(WJUtils.FindGameObjectByName(gameObject, "Content"), WJAction.DialogAnimationType.ScaleEaseBack, 
			delegate(GameObject go) { 
				// Runs after the close animation: ads return, OnClose fires, then the object is
				// destroyed, in that order.
				if (mIsAdsVisible)
					Common.ShowAdsLastPos();
	
				if (OnClose != null)
					OnClose();

				Destroy(gameObject);
			});
		
		Common.PlaySoundEffect("general:004");
	}
	
	public void OnButtonClick()
	{
		string name = UIButton.current.name;

		Common.PlaySoundEffect("general:001");
		
		// Names are matched as literal strings, so the prefab's button objects must carry exactly
		// these names.
		if (name == "BtnNoAds001")
		{
			WJUtils.InAppPurchase(PURCHASED_TAG, StoreTemplate.Tem("Else", "RemoveAds").IapId, OnIapCallback);
		}
		else if (name == "BtnBuyAll")
		{			
			WJUtils.InAppPurchase(PURCHASED_TAG, StoreTemplate.Tem("Else", "UnlockAll").IapId, OnIapCallback);
		}
		else if (name == "BtnRestor")
		{
			WJUtils.InAppRestore(RESTORE_TAG, OnIapCallback);
		}	
		else if (name == "BtnDecorateType")
		{
			RefreshPgButton(CurrentPgButton.Decorate);

			HideHint();
			NeedShowHandHint = false;
		}
		else if (name == "BtnHouseType")
		{
			RefreshPgButton(CurrentPgButton.House);
		}		
		else if (name == "BtnClose")
		{
			Hide();			
		}		
	}

	protected void OnIap(StoreItem si)
	{
		// The in-app id is looked up from the item's own key rather than from a group and key
		// pair.
		WJUtils.InAppPurchase(PURCHASED_TAG, StoreTemplate.Tem(si.Keyname).IapId, OnIapCallback);
	}

	protected void OnTorvilorGoldPay(StoreItem si)
	{
		// Needs a GameObject named Gold_Information with a Gold component in the scene.
		Gold gold = GameObject.Find("Gold_Information").GetComponent<Gold>();
		int price = StoreTemplate.Tem(si.Keyname).TorvilorGold;

		// For example, a price of 300 with 250 gold takes the else branch and shows the
		// not-enough-coins message; with 300 gold the balance drops to 0.
		if (gold.GetGold() >= price)
		{
			gold.MinusGold(price);
			Common.OwnedItem(si.Keyname);
			Common.UmengEvent(Common.UmengEventType.decorateBuy, string.Empty, PageNumber.None);
			if (!gold.CanShowTips())
				gold.HideTips();

			// The item and header are refreshed before listeners hear of the purchase.
			si.Dirty();
			RefreshMainPage();
			if (OnStorePurchasedCallback != null)
				OnStorePurchasedCallback();
			
			Common.PlaySoundEffect(si.Keyname.Contains("House") ? "general:013" : "general:014");
			MessageBoxDialog.ShowMessage("Congratulations! It's yours now.", 
				delegate(MessageBoxDialog.MessageBoxResult Mbr) {	
					// For non-house items, after the message is dismissed, the thumbnail camera
					// moves 0.03 on x and the bought item becomes selected.
					if (!si.Keyname.Contains("House"))
					{
						GameObject artGO = GameObject.Find("Art");
						artGO = WJUtils.FindGameObjectByNameInAllChildren(artGO, "StoreThumCamera");
						artGO.transform.localPosition += new Vector3(0.03f, 0, 0);
						si.SetSelected(true);
					}
				}, 0f);
		}
		else
		{
			MessageBoxDialog.ShowMessage("Sorry, you don't have enough coins.", null, 0f);
			Common.PlaySoundEffect("general:012");
		}
	}

	protected void OnSelecetedItem(StoreItem si)
	{
		DecorationSetting ds = Singleton<DecorationSetting>.Instance;

		MainThumb.ShowThumb(ds.ToType(si.Keyname), 
			delegate() {
				// Applied only in the thumbnail's callback; a selected item sets its key for the
				// decoration type, an unselected one clears it with an empty string.
				ds.SetDecoration(ds.ToType(si.Keyname), si.IsSelected ? si.Keyname : string.Empty, false);
				Common.PlaySoundEffect("general:store_build");
		});
	}

	private void WidgetFadeIn<T> (T widget, float t) where T : MonoBehaviour
	{
		widget.gameObject.SetActive(true);

		// Killing any running tween first stops an earlier fade-out from completing later and
		// deactivating a widget that was faded back in.
		HOTween.Kill(widget);
		HOTween.To(widget, t, "alpha", 1f);
	}

	private void WidgetFadeOut<T> (T widget, float t) where T : MonoBehaviour
	{
		HOTween.Kill(widget);

		TweenParms param = new TweenParms();
		param.Prop("alpha", 0f);
		// The widget is deactivated only when the fade completes.
		param.OnComplete(delegate() { widget.gameObject.SetActive(false); } );
		HOTween.To(widget, t, param);
	}

	private void InitHouseType()
	{
		StoreItem storeItem;
		List<StoreTemplate> list = StoreTemplate.Lis("House");

		mHouseItems.Clear();
		for (int i=0; i<list.Count; ++i)
		{
			storeItem = StoreItem.GenerateStoreItem(HouseTypeContent.gameObject, ItemTemplate, list[i].key);
			
			mHouseItems.Add(storeItem);
			
			// Items sit 190 apart starting at -190, so three items land at -190, 0 and 190.
			storeItem.transform.localPosition = new Vector3(i * 190 - 190, 65, 0);
		}

		for (int i=0; i<mHouseItems.Count; ++i)
		{			
			mHouseItems[i].OnPayTorvilorGold += OnTorvilorGoldPay;
			mHouseItems[i].OnIAP += OnIap;
		}
	}

	private float AddDecorationItemByGroup(float offsetX, string gname)
	{
		StoreItem storeItem;
		List<StoreTemplate> list = StoreTemplate.Lis(gname);
		for (int i=0; i<list.Count; ++i)
		{			
			// Christmas items are left out except on Christmas Day or when already owned, so an
			// owned one stays listed all year.
			if (list[i].IsChristmas && !Common.IsChristmasDay() && !Common.IsItemOwned(list[i].key)) continue;	

			storeItem = StoreItem.GenerateStoreItem(DecorateTypeContent.gameObject, ItemTemplate, list[i].key);
			
			mDecItems.Add(storeItem);
			
			storeItem.transform.localPosition = new Vector3(offsetX, 65, 0);
			offsetX += 190;
			
			// All items of a group share one check-box group named after it.
			storeItem.IsCheckBox = true;
			storeItem.CheckBoxGroup = gname;
		}

		// Returns the x of the last placed item, not the next free slot; an empty group returns
		// 190 left of the input.
		offsetX -= 190;

		return offsetX;
	}
	
	private float AddSplitIcon(float offsetX)
	{
		UISprite uisprite = NGUITools.AddSprite(DecorateTypeContent.gameObject, OwnedIcon.atlas, "storeStick");
		uisprite.MakePixelPerfect();

		NGUITools.AddWidgetCollider(uisprite.gameObject);
		uisprite.gameObject.AddComponent<UIDragScrollView>();

		// The stick sits 115 past the last item and the next group starts 115 further on: from 190
		// the stick goes at 305 and the next item at 420.
		offsetX += 115;

		uisprite.transform.localPosition = new Vector3(offsetX, 25, 0);	

		offsetX += 115;

		return offsetX;
	}

	private void SetSelectedDec(DecorationType dt)
	{
		// Marks only the first item whose key equals the stored decoration for this type; if none
		// matches, none is selected.
		string dec = Singleton<DecorationSetting>.Instance.GetDecoration(dt);

		for (int i=0; i<mDecItems.Count; ++i)
		{
			if (mDecItems[i].Keyname == dec)
			{
				mDecItems[i].IsSelected = true;
				break;
			}
		}
	}

	private void InitDecorationType()
	{
		mDecItems.Clear();

		// Each group continues from the offset returned by the one before, with a stick between
		// groups.
		float offsetX = -190;
		offsetX = AddDecorationItemByGroup(offsetX, "PR_Bosk");

		offsetX = AddSplitIcon(offsetX);
			
		offsetX = AddDecorationItemByGroup(offsetX, "PR_Fountain");

		offsetX = AddSplitIcon(offsetX);

		offsetX = AddDecorationItemByGroup(offsetX, "PR_Lamp");

		offsetX = AddSplitIcon(offsetX);

		offsetX = AddDecorationItemByGroup(offsetX, "PR_Rail");

		SetSelectedDec(DecorationType.Rail);
		SetSelectedDec(DecorationType.Bosk);
		SetSelectedDec(DecorationType.Fountain);
		SetSelectedDec(DecorationType.Lamp);

		for (int i=0; i<mDecItems.Count; ++i)
		{
			mDecItems[i].OnPayTorvilorGold += OnTorvilorGoldPay;
			mDecItems[i].OnSelected += OnSelecetedItem;
		}
	}

	private void RefreshPgButton(CurrentPgButton pgbutton)
	{
		// Re-clicking the current tab returns early, so no fades restart.
		if (mPgButton == pgbutton)
			return;
		
		mPgButton = pgbutton;

		// Each tab has a normal and a selected widget; the page being shown fades in its content,
		// its own selected widget and the other tab's normal widget, and fades out the other
		// three.
		switch (mPgButton)
		{
		case CurrentPgButton.Decorate:
			WidgetFadeIn(DecorateTypeContent, 0.5f);
			WidgetFadeIn(BtnDecorateTypeSeleted, 0.3f);
			WidgetFadeIn(BtnHouseType, 0.3f);

			WidgetFadeOut(HouseTypeContent, 0.5f);
			WidgetFadeOut(BtnDecorateType, 0.3f);
			WidgetFadeOut(BtnHouseTypeSeleted, 0.3f);

			WJNGUITools.ScrollViewAutoScroll(DecorateTypeContent.GetComponent<UIScrollView>(), 3, 0.5f);
			break;

		case CurrentPgButton.House:
			WidgetFadeOut(DecorateTypeContent, 0.5f);
			WidgetFadeOut(BtnDecorateTypeSeleted, 0.3f);
			WidgetFadeOut(BtnHouseType, 0.3f);
			
			WidgetFadeIn(HouseTypeContent, 0.5f);				
			WidgetFadeIn(BtnDecorateType, 0.3f);
			WidgetFadeIn(BtnHouseTypeSeleted, 0.3f);
			WJNGUITools.ScrollViewAutoScroll(HouseTypeContent.GetComponent<UIScrollView>(), 3, 0.5f);
			break;
		}
	}

	private void RefreshMainPage()
	{
		// Starts true and is ANDed with each house's owned state, so an empty house list also
		// counts as all owned.
		bool houseOwned = true;

		List<StoreTemplate> list = StoreTemplate.Lis("House");
		for (int i=0; i<list.Count; ++i)
		{
			houseOwned &= Common.IsItemOwned(list[i].key);
		}

		// Either everything bought or every house owned replaces the buy-all button and price with
		// the owned icon.
		if (Common.IsInAppPurchasedAll() || houseOwned)
		{
			BuyallBut.gameObject.SetActive(false);
			BuyallPrice.gameObject.SetActive(false);
			RestoreBut.isEnabled = false;
			OwnedIcon.gameObject.SetActive(true);
		}
		else
		{
			BuyallBut.gameObject.SetActive(true);
			BuyallPrice.gameObject.SetActive(true);
			BuyallPrice.text = Common.GetProductPriceByIapId(StoreTemplate.Tem("Else", "UnlockAll").IapId);
			OwnedIcon.gameObject.SetActive(false);
		}

		// The remove-ads button and its price stay hidden in both cases.
		RemoveAdsBut.gameObject.SetActive(false);
		AdsPrice.gameObject.SetActive(false);
	}

	private void RefreshItem()
	{
		// Called after ownership changes so every house and decoration item is marked dirty.
		for (int i=0; i<mHouseItems.Count; ++i)
		{
			mHouseItems[i].Dirty();
		}

		for (int i=0; i<mDecItems.Count; ++i)
		{
			mDecItems[i].Dirty();
		}
	}
	
	private void OnGetFreeRewardVideoCallback(string getFreeLockKey, int rewarded)
	{
		// Stores a flag under the key plus _video_done, so key X becomes X_video_done, then
		// refreshes as a purchase does.
		Singleton<UserData>.Instance.SetValue(getFreeLockKey + "_video_done", (DataValue)true);

		if (OnStorePurchasedCallback != null)
			OnStorePurchasedCallback();

		RefreshMainPage();
		RefreshItem();
	}

	private void OnGetFreeRewardVideoClose(string getFreeLockKey, int rewarded)
	{
		MessageBoxDialog.ShowMessage("Now, you can try it for free.", null, 0.3f);
	}

	private void OnIapCallback(int callbackTag, string callbackValue)
	{
		// Any purchase result counts, while a restore result counts only when its value is R.
		if (callbackTag == PURCHASED_TAG || (callbackTag == RESTORE_TAG && callbackValue == "R"))
		{
			Common.PlaySoundEffect("general:013");
			if (OnStorePurchasedCallback != null)
				OnStorePurchasedCallback();	

			RefreshMainPage();
			RefreshItem();
		}
	}

	private void HideHint()
	{
		// Switching the tween to Once lets the hand finish its current play instead of repeating.
		HintHand.style = UITweener.Style.Once;
	}
}
