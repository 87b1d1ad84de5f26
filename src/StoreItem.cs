/*
 * Represents one shop entry built from the StoreTemplate looked up by Keyname, showing its icon,
 * texts and the purchase controls that apply. SuperStart binds child widgets by name and, for
 * checkbox items, hooks touch events on the selection sprite. Refresh overrides the DirtyObject
 * base and rebuilds the display from ownership, free-unlock and payment state. Button clicks raise
 * OnPayTorvilorGold or OnIAP for the owner to handle. SetSelected clears the other checked
 * siblings in the same group before setting this item.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class StoreItem : DirtyObject 
{
	// 事件类型
	public delegate void EventStoreItem(StoreItem sender);
	public event EventStoreItem OnPayTorvilorGold;
	public event EventStoreItem OnIAP;
	public event EventStoreItem OnSelected;
	public bool IsCheckBox = false;
	
	// 静态构造方法
	static public StoreItem GenerateStoreItem(GameObject parent,GameObject cloneSrc,string keyname)
	{
		// Clones the template under parent and adds a new StoreItem. Start runs later, before the
		// item's first frame update, so fields such as IsCheckBox that the caller sets after this
		// returns are still seen by SuperStart.
		GameObject go = NGUITools.AddChild(parent,cloneSrc);
		StoreItem item = go.AddComponent<StoreItem>();
		item.Keyname = keyname;
		go.SetActive(true);	// 设置激活
		
		return item;
	}

	// UI组件
	protected UISprite mSprIcon;
	protected UISprite mSprSelected;
	protected UISprite mSprOwned;
	protected UISprite mSprBackground;
	protected UISprite mSprLock;
	protected UILabel mTxtName;
	protected UILabel mTxtDescription;
	protected UILabel mTxtGold;
	protected UILabel mTxtPrice;
	protected UIButton mBtnGold;
	protected UIButton mBtnGoldIcon;
	protected UIButton mBtnPrice;
	protected UIButton mBtnGetFree;
	

	// Gold Button Sequence
	protected Sequence mGoldButtonSeq;

	public string Keyname
	{
		get;
		set;
	}

	// 是否被选中
	protected bool mIsSelected = false;
	public bool IsSelected
	{
		get { 
			return mIsSelected;
		}
		set {
			// Assignments are ignored unless IsCheckBox is true. A real change calls Dirty()
			// before storing the new value.
			if(mIsSelected != value)
			{
				if(IsCheckBox)
				{
					Dirty ();
					mIsSelected = value;
				}
			}
		}
	}
	// 组
	public string CheckBoxGroup = "none";	
	private bool mIsMoved = false;
	private void Start()
	{
		SuperStart();
	}
	/// <summary>
	/// Virtual so a subclass can extend the binding. Refresh uses every widget looked up here, so
	/// the cloned prefab needs a child with each of these names.
	/// </summary>
	protected virtual void SuperStart()
	{
		ToObject(ref mSprIcon,"Icon");
		ToObject(ref mSprSelected,"Selected");
		ToObject(ref mSprOwned,"owned");
		ToObject(ref mSprBackground,"background");
		ToObject(ref mSprLock,"Lock");
		ToObject(ref mTxtName,"Name");
		ToObject(ref mTxtDescription,"Description");
		ToObject(ref mTxtGold,"Gold");
		ToObject(ref mTxtPrice,"Price");
		ToObject(ref mBtnGold,"BtnGold");
		ToObject(ref mBtnGoldIcon,"BtnGoldIconClick");
		ToObject(ref mBtnPrice,"BtnPrice");
		ToObject(ref mBtnGetFree,"getFree");



		// 选中实现
		if(IsCheckBox)
		{
			// Touch handling sits on the selection sprite. Its DragObject does not move the item
			// and feeds the touch-begin, move and click handlers, which tell a tap from a drag.
			DragObject ctrl = mSprSelected.gameObject.AddComponent<DragObject>();
			ctrl.NoTouchEffect = true;
			ctrl.CanDragMove = false;
			ctrl.OnClick += OnClickItem;
			ctrl.OnMoving += OnItemMoving;
			ctrl.OnTouchBegin += OnTouchItem;
		}
		
		// UIDragScrollView lets drags that start on a widget scroll the enclosing NGUI scroll
		// view. The same component is added to the item itself and to each purchase button.
		mSprSelected.gameObject.AddComponent<UIDragScrollView>();
		
		// 添加碰撞体
		if(gameObject.GetComponent<Collider>() == null)
		{
			// A collider is needed for NGUI to deliver touches to the item.
			NGUITools.AddWidgetCollider(gameObject);
		}
		
		if(gameObject.GetComponent<UIDragScrollView>() == null)
		{
			gameObject.AddComponent<UIDragScrollView>();
		}
	}
	
	protected override void Refresh ()
	{
		base.Refresh ();
		StoreTemplate tem = StoreTemplate.Tem(Keyname);

		mSprIcon.spriteName = tem.Icon;
		mSprIcon.MakePixelPerfect();

		mSprBackground.spriteName = tem.Background;
		mSprBackground.MakePixelPerfect();

		// An owned item hides every purchase control and the lock, and shows only the owned badge.
		if(Common.IsItemOwned(Keyname))
		{
			mSprOwned.gameObject.SetActive(true);
			mBtnGoldIcon.gameObject.SetActive(false);
			mBtnGold.gameObject.SetActive(false);
			mBtnPrice.gameObject.SetActive(false);
			mTxtPrice.gameObject.SetActive(false);
			mTxtGold.gameObject.SetActive(false);
			mSprLock.gameObject.SetActive(false);
			mBtnGetFree.gameObject.SetActive(false);
		}
		else
		{
			// Get Free by RewardVideo
			bool showGetFree = tem.RewardVideo && WJUtils.IsGetFreeRewardVideoReady();
			showGetFree &= !WJUtils.IsGetFreeUnlocked(Keyname);
			showGetFree &= !(bool)Singleton<UserData>.Instance.GetValue(Keyname+"_video_done",false);

			mBtnGetFree.gameObject.SetActive(showGetFree);
			if(showGetFree)
			{
				// Clearing before adding keeps repeated refreshes from stacking duplicate
				// handlers. ShowGold and ShowPrice use the same pattern.
				mBtnGetFree.onClick.Clear();
				mBtnGetFree.onClick.Add(new EventDelegate(this, "OnGetFree"));
				if(mBtnGetFree.gameObject.GetComponent<UIDragScrollView>() == null)
				{
					mBtnGetFree.gameObject.AddComponent<UIDragScrollView>();
				}
			}

			// Show Gold or IAP
			mBtnGoldIcon.gameObject.SetActive(false);
			mSprLock.gameObject.SetActive(true);
			mSprOwned.gameObject.SetActive(false);

			// IAP
			if(tem.PaymentTypes == "IAP")
			{
				mBtnGold.gameObject.SetActive(false);
				mTxtGold.gameObject.SetActive(false);
				ShowPrice();
			}
			// Gold
			else if(tem.PaymentTypes == "TorvilorGold")
			{
				mBtnPrice.gameObject.SetActive(false);
				mTxtPrice.gameObject.SetActive(false);
				ShowGold();
			}
			// IAP + Gold
			else
			{
				ShowPrice();
				ShowGold();
			}
		}

		// This also runs for owned items. A free unlock hides the lock and disables the price
		// button, even after ShowPrice has enabled it.
		if(WJUtils.IsGetFreeUnlocked(Keyname))
		{
			mSprLock.gameObject.SetActive(false);
			mBtnPrice.isEnabled = false;
		}

		mTxtName.text = tem.Name;
		mTxtDescription.text = tem.Description;

		if(IsCheckBox)
		{
			// Killing earlier tweens on the sprite stops a previous fade from overriding this one.
			// A deselected item fades to 0.01 rather than 0.
			HOTween.Kill(mSprSelected);
			HOTween.To(mSprSelected,0.3f,"alpha",mIsSelected?1:0.01f);
		}
	}

	protected void ShowGold()
	{
		mBtnGoldIcon.gameObject.SetActive(true);
		mBtnGold.gameObject.SetActive(true);
		mTxtGold.gameObject.SetActive(true);
		mTxtGold.text = StoreTemplate.Tem(Keyname).TorvilorGold.ToString();
		mBtnGold.onClick.Clear();
		mBtnGold.onClick.Add(new EventDelegate(this, "OnClickGold"));
		mBtnGoldIcon.onClick.Clear();
		mBtnGoldIcon.onClick.Add(new EventDelegate(this, "OnClickGoldSummaryIcon"));
		if(mBtnGold.gameObject.GetComponent<UIDragScrollView>() == null)
		{
			mBtnGold.gameObject.AddComponent<UIDragScrollView>();
		}
		if(mBtnGoldIcon.gameObject.GetComponent<UIDragScrollView>() == null)
		{
			mBtnGoldIcon.gameObject.AddComponent<UIDragScrollView>();
		}
	}

	protected void ShowPrice()
	{
		mBtnPrice.gameObject.SetActive(true);
		mTxtPrice.gameObject.SetActive(true);
		mTxtPrice.text = Common.GetProductPriceByIapId(StoreTemplate.Tem(Keyname).IapId);
		mBtnPrice.isEnabled = true;
		mBtnPrice.onClick.Clear();
		mBtnPrice.onClick.Add(new EventDelegate(this, "OnClickIAP"));
		if(mBtnPrice.gameObject.GetComponent<UIDragScrollView>() == null)
		{
			mBtnPrice.gameObject.AddComponent<UIDragScrollView>();
		}
	}

	protected void ToObject<T>(ref T t,string elementName) where T:Component
	{
		// Searches all descendants for the name, then takes the T component from the match.
		t = WJUtils.FindGameObjectByNameInAllChildren(gameObject,elementName).GetComponent<T>();
	}
	
	// 处理激活购买
	protected void OnGetFree()
	{
		Common.PlaySoundEffect("general:001");
		WJUtils.PlayGetFreeRewardVideo(Keyname);
	}

	// 点击购买按钮
	protected void OnClickGold()
	{
		Common.PlaySoundEffect("general:001");
		if(OnPayTorvilorGold != null)
		{
			OnPayTorvilorGold(this);
		}
	}

	// 点击收集物品图标
	protected void OnClickGoldSummaryIcon()
	{
		Common.PlaySoundEffect("general:001");
		// Killing the running sequence restarts the bounce on rapid clicks. The scale goes 1.06,
		// 0.94, 1.02, 0.98 and back to 1, over 0.38 seconds in total.
		if(mGoldButtonSeq != null)
		{
			mGoldButtonSeq.Kill();
		}
		mGoldButtonSeq = new Sequence();
		mGoldButtonSeq.Append(HOTween.To(mBtnGold.transform,0.1f,"localScale",Vector3.one * 1.06f));
		mGoldButtonSeq.Append(HOTween.To(mBtnGold.transform,0.09f,"localScale",Vector3.one * 0.94f));
		mGoldButtonSeq.Append(HOTween.To(mBtnGold.transform,0.08f,"localScale",Vector3.one * 1.02f));
		mGoldButtonSeq.Append(HOTween.To(mBtnGold.transform,0.07f,"localScale",Vector3.one * 0.98f));
		mGoldButtonSeq.Append(HOTween.To(mBtnGold.transform,0.04f,"localScale",Vector3.one * 1.00f));
		mGoldButtonSeq.Play ();
	}

	// 点击购买按钮
	protected void OnClickIAP()
	{
		Common.PlaySoundEffect("general:001");
		if(OnIAP != null)
		{
			OnIAP(this);
		}
	}

	// 处理点击物品
	protected bool OnTouchItem(DragObject obj)
	{
		// Each touch resets the moved flag and any movement sets it; OnClickItem then ignores a
		// click that followed a drag.
		mIsMoved = false;
		
		return false;
	}
	
	protected bool OnItemMoving(DragObject obj,Vector2 delta)
	{
		mIsMoved = true;
		
		return false;
	}

	// 处理点击物品
	protected bool OnClickItem(DragObject obj)
	{
		if(mIsMoved)
			return false;

		// Only owned items toggle; a click on an unowned item does nothing.
		if(Common.IsItemOwned(Keyname))
		{
			Common.PlaySoundEffect("general:001");
			SetSelected(!IsSelected);
		}
		
		return false;
	}

	// 设置选中
	public void SetSelected(bool isselected)
	{
		// 设置自己及同组其他可选中
		Transform trans = gameObject.transform.parent;
		// Only siblings under the same parent are scanned. Other checkbox items in the same
		// CheckBoxGroup are cleared, and items elsewhere in the hierarchy keep their state.
		for(int i=0; i<trans.childCount; i++)
		{
			StoreItem item = trans.GetChild(i).gameObject.GetComponent<StoreItem>();
			if(item != null && item != this && item.IsCheckBox && item.CheckBoxGroup == CheckBoxGroup)
			{
				item.IsSelected = false;
			}
		}
		IsSelected = isselected;

		// 触发事件
		if(OnSelected != null)
		{
			OnSelected(this);
		}
	}
}
