/*
 * A paywall popup for a locked house page: it shows a lock, reveals its purchase panel after three
 * seconds or on tapping the lock, and offers buying this house or everything through in-app
 * purchase, paying with coins, or watching a reward video. A successful purchase, coin payment or
 * finished video closes it through Hide, which runs the continue callback and destroys the popup.
 * The home button only forwards to its callback and leaves the popup open.
 */
using UnityEngine;
using Holoville.HOTween;

public class MiniStore : MonoBehaviour {

	public delegate void EventClickGohome();
	public delegate void EventContinueGame();
	
	public UISprite Mask;
	public UIWidget Content;
	public UISprite SprBuyOneIcon;
	public UISprite SprLock;
	public UILabel LabBuyallIap;
	public UILabel LabBuyoneIap;
	public UILabel LabBuyoneDes;
	public UILabel LabBuyallDes;
	public UIButton BtnBuyOne;
	public UIButton BtnBuyAll;
	public UIButton BtnGetFree;

	protected EventContinueGame mOnContinue = null;
	protected EventClickGohome mOnClickHome = null;
	protected PageNumber mCurrentPage = PageNumber.None;

	public void Show(PageNumber page, EventClickGohome gohome, EventContinueGame continuegame) {
		mOnContinue = continuegame;
		mOnClickHome = gohome;
		mCurrentPage = page;
		
		this.gameObject.SetActive (true);

		Content.gameObject.SetActive(false);
		
		// The lock is shown alone for 3 seconds; OnClickLock can reveal the panel sooner.
		Invoke ("ShowContent", 3);		
	}

	void OnDestroy(){
		// Drops the static video callback in case the popup is destroyed before the video reports
		// back.
		WJUtils.OnGetFreeRewardVideoCallback -= OnGetFreeRewardVideoCallback;
	}

	protected void Hide() {
		Common.PlaySoundEffect("general:004");
		TweenParms param = new TweenParms();
		param.Prop("alpha", 0.001f);
		HOTween.To(Mask, 0.3f, param);
		
		param = new TweenParms();
		param.Prop("localScale", Vector3.one * 0.01f);
		param.Ease(EaseType.EaseOutBack);
		HOTween.To(Content.transform, 0.4f, param);
		
		param = new TweenParms();
		param.Prop("alpha", 0.01f);
		param.Ease(EaseType.EaseOutBack);
		// The continue callback and destruction wait for the content fade-out to finish.
		param.OnComplete(delegate() {
			if (mOnContinue != null) {
				mOnContinue();
			}
			Destroy(this.gameObject);
		});
		HOTween.To(Content, 0.4f, param);
	}

	public void OnClickBuyall() {
		Common.PlaySoundEffect("general:001");
		WJUtils.InAppPurchase(_PurchasedId, StoreTemplate.Tem("Else", "UnlockAll").IapId, OnPurchasedByIap);
	}

	public void OnClickBuyone() {
		Common.PlaySoundEffect("general:001");
		// The house template is looked up by the current page name; the result arrives in
		// OnPurchasedByIap under tag _PurchasedId.
		WJUtils.InAppPurchase(_PurchasedId, StoreTemplate.Tem("House" , mCurrentPage.ToString()).IapId, OnPurchasedByIap);
	}

	public void OnClickGoldPay() {
		string lockkey = "House:" + mCurrentPage.ToString();
		Gold gold = GameObject.Find("Gold_Information").GetComponent<Gold>();
		int needGold = StoreTemplate.Tem(lockkey).TorvilorGold;
		// Coins are deducted only when the balance covers the price; equal to the price is enough.
		if (gold.GetGold() >= needGold) {
			gold.MinusGold(needGold);
			Common.OwnedItem(lockkey);
			MessageBoxDialog.ShowMessage("Congratulations! It's yours now.",null,0);
			DoPurchased();
		} else {
			MessageBoxDialog.ShowMessage("Sorry, you don't have enough coins.");
			Common.PlaySoundEffect("general:012");
		}
		Common.PlaySoundEffect("general:001");
	}

	public void OnClickGohome() {
		Common.PlaySoundEffect("general:001");
		if (mOnClickHome != null) {
			mOnClickHome();
		}
	}

	public void OnClickLock() {
		Common.PlaySoundEffect("general:001");
		ShowContent();
	}

	public void OnClickGetFree() {
		// Buy buttons are disabled and the free button hidden so nothing else starts while the
		// video plays.
		WJUtils.OnGetFreeRewardVideoCallback += OnGetFreeRewardVideoCallback;
		BtnBuyAll.enabled = false;
		BtnBuyOne.enabled = false;
		BtnGetFree.gameObject.SetActive(false);
		WJUtils.PlayGetFreeRewardVideo("House:" + mCurrentPage.ToString());	
	}

	protected void OnGetFreeRewardVideoCallback(string getFreeLockKey, int rewarded) {
		Hide();
		WJUtils.OnGetFreeRewardVideoCallback -= OnGetFreeRewardVideoCallback;
		// Marking the video as done for this house keeps RefreshUI from offering the free button
		// for it again.
		Singleton<UserData>.Instance.SetValue(getFreeLockKey+"_video_done", true);
	}
	
	protected void ShowContent() {
		Common.PlaySoundEffect("general:003");
		SprLock.gameObject.GetComponent<UIButton>().enabled = false;
		// Cancels the timed call when the lock was tapped, and disabling the lock button keeps a
		// second tap from running this again.
		CancelInvoke("ShowContent");
		Content.gameObject.SetActive(true);
		RefreshUI();
		Content.alpha = 0.01f;
		Content.transform.localScale = Vector3.one * 0.01f;
		TweenParms param = new TweenParms();
		param.Prop("localScale", Vector3.one);
		param.Ease(EaseType.EaseOutBack);
		HOTween.To(Content.transform, 0.6f, param);
		param = new TweenParms();
		param.Prop("alpha", 1.0f);
		param.Ease(EaseType.EaseOutBack);
		param.OnComplete(delegate(){
			SprLock.gameObject.SetActive(false);
		});
		HOTween.To(Content, 0.6f, param);
	}

	protected void RefreshUI() {
		string houseName = "House:" + mCurrentPage.ToString();
		StoreTemplate sto = StoreTemplate.Tem(houseName);
		LabBuyoneIap.text = Common.GetProductPriceByIapId(sto.IapId);
		LabBuyoneDes.text = sto.Name;
		SprBuyOneIcon.spriteName = sto.Icon;
		SprBuyOneIcon.MakePixelPerfect();
		sto = StoreTemplate.Tem("Else:UnlockAll");
		LabBuyallIap.text = Common.GetProductPriceByIapId(sto.IapId);
		LabBuyallDes.text = sto.Name;
		// The free button appears only when a reward video is ready and this house has no
		// "_video_done" flag.
		BtnGetFree.gameObject.SetActive(WJUtils.IsGetFreeRewardVideoReady() && !((bool)Singleton<UserData>.Instance.GetValue(houseName+"_video_done", false)));
	}

	protected void DoPurchased() {
		BtnBuyAll.enabled = false;
		BtnBuyOne.enabled = false;
		Hide();
	}
	
	private const int _PurchasedId = 9002;
	
	protected void OnPurchasedByIap(int callbackTag, string callbackValue) {
		// Only results carrying this popup's tag count as a purchase.
		if (callbackTag == _PurchasedId) {
			DoPurchased();
		}
	}

}
