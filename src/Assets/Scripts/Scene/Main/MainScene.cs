/*
 * Runs the main map scene: on start it sets up the camera controller, clickable houses, star
 * ratings, falling locks on unowned houses, tappable trees and the coin counter, then plays the
 * ambient loop. Clicking a house tweens the camera in through MoveCameraToHouse and then either
 * opens the store or loads that house's scene. The saved camera pose, mHowToOpenStore and the
 * static LastUpgradePage are shared between these handlers. If LastUpgradePage holds a page,
 * loading the scene plays that page's star-gain sequence and then clears the field.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MainScene : PBase {
	
	/// <summary>
	/// When set to a page, InitStarRating skips that page's normal star setup and EnterUpgrade
	/// animates its newest star instead; EnterUpgrade resets it to None so the sequence plays once.
	/// </summary>
	public static PageNumber LastUpgradePage = PageNumber.None;
	
	protected WJMoveZoomScreen mMoveZoomControl;
	protected Vector3 mOldCameraPosition = Vector3.zero;
	protected Quaternion mOldCameraRotation = Quaternion.identity;
	/// <summary>
	/// Label reported when the store opens: "storeHouse" by default, "coin" from the coin counter,
	/// "menu" from settings; it is reset to the default after each report.
	/// </summary>
	protected string mHowToOpenStore = "storeHouse";

	private void OnDestroy() {
		Common.StopSoundEffect("general:ambiance");
	}

	protected override void SuperAwake() {
		base.SuperAwake();
	}
	
	protected override void SuperStart() {
		base.SuperStart();
	}
	
	protected override void InitGame() {
		base.InitGame();
		
		// Must run first: InitStarRating may call EnterUpgrade, which moves the camera through
		// mMoveZoomControl.
		InitMoveZoomControl();
		InitHouse();
		InitStarRating();
		InitHouseLock();
		InitTree();
		InitGold();
		
		Common.PlaySoundEffect("general:ambiance");
	}
	
	protected void InitGold() {
		// The coin counter only lifts 10 units on touch and cannot be dragged; clicking it opens
		// the store.
		DragObject gd = mGold.gameObject.AddComponent<DragObject>();
		gd.CanDragMove = false;
		gd.TouchEffectScaleBy = Vector3.zero;
		gd.TouchEffectPositionBy = new Vector3(0, 10, 0);
		gd.TouchEffectRotationBy = Vector3.zero;
		
		gd.OnClick += OnClickGold;
		
		if (mGold.CanShowTips()) {
			mGold.ShowTips();
		}
	}
	
	protected void InitTree() {
		GameObject go = GameObject.Find("Tree");
		// Each child of Tree gets its own touch handler so OnTouchTree can tint the particles by
		// child name.
		for (int i = 0; i < go.transform.childCount; ++i) {
			DragObject dg = go.transform.GetChild(i).gameObject.AddComponent<DragObject>();
			dg.NoTouchEffect = true;
			dg.CanDragMove = false;
			dg.OnTouchBegin += OnTouchTree;
		}
	}
	
	protected void InitHouseLock() {
		GameObject art = GameObject.Find("Art/House");
		// Hide all nine locks first, so only houses that are still locked show one after the loop
		// below.
		for (int i = 1; i <= 9; ++i ) {
			WJUtils.FindGameObjectByName(art, "Lock_"+((PageNumber)i)).SetActive(false);
		}
		
		List<StoreTemplate> houselist = StoreTemplate.Lis("House"); 
		int idx = 0;
		for (int i = 0; i < houselist.Count; ++i) {
			if (!Common.IsItemOwned(houselist[i].key) && !WJUtils.IsGetFreeUnlocked(houselist[i].key)) {
				// Keys are expected as "House:<page>"; the part after the colon picks the Lock_
				// object.
				GameObject lockGo = WJUtils.FindGameObjectByName(art, "Lock_"+houselist[i].key.Split(':')[1]);
				lockGo.SetActive(true);
				Vector3 v3 = lockGo.transform.localPosition;
				// Each lock starts at height 6, drops 5 units with an overshoot, then 1 more unit
				// linearly, ending at height 0.
				v3 = new Vector3(v3.x, 6, v3.z);
				lockGo.transform.localPosition = v3;
				TweenParms param = new TweenParms();
				v3 -= new Vector3(0, 5, 0);
				param.Prop("localPosition", v3);
				param.Ease(EaseType.EaseOutBack);
				// Stagger by the count of locks shown so far, not by house index: the third locked
				// house waits 0.6 s.
				param.Delay(idx*0.3f);
				param.OnComplete(delegate() {
					param = new TweenParms();
					v3 -= new Vector3(0, 1, 0);
					param.Prop("localPosition", v3);
					param.Ease(EaseType.Linear);
					HOTween.To(lockGo.transform, 0.15f, param);
				});
				HOTween.To(lockGo.transform, 0.6f, param);

				++idx;
			}
		}
		
	}
	
	protected void InitStarRating() {
		for (int i = 1; i <= 9; ++i) {
			// The page named by LastUpgradePage is drawn by EnterUpgrade below with its last star
			// animated.
			if (i != (int)MainScene.LastUpgradePage) {
				InitHouseStarState((PageNumber)i);
			}
		}
		
		if (LastUpgradePage != PageNumber.None) {
			EnterUpgrade (LastUpgradePage);
		}
	}
	
	protected void InitHouse() {
		for (int i = 1; i <= 9; ++i) {
			AddEntityPlayBulidingIdle("Art/House/P00" + i);
		}
		AddEntityPlayBulidingIdle("Art/House/Store");
		AddEntityPlayBulidingIdle("Art/House/Door");
		
		
		// Houses cannot be dragged; a drag snaps them back and a click flies the camera in.
		for (int i = 1; i <= 9; ++i) {
			AppendEventOnHouse("Art/House/P00" + i, 
				new DragObject.EventMoving(OnEntityMoving),
				new DragObject.EventClick(OnClickEntity)
				);
		}
		
		AppendEventOnHouse("Art/House/Store", 
				new DragObject.EventMoving(OnEntityMoving),
				new DragObject.EventClick(OnClickEntity)
				);
		
		AppendEventOnHouse("Art/House/Door", 
				new DragObject.EventMoving(OnEntityMoving),
				new DragObject.EventClick(OnClickEntity)
				);
	}
	
	protected void InitMoveZoomControl() {
		if (mMoveZoomControl == null) {
			GameObject cameraUI = GameObject.Find("Main Camera");
			mMoveZoomControl = cameraUI.GetComponent<WJMoveZoomScreen>();
		}
		
	}

	/// <summary>
	/// Only removes locks for houses now owned or unlocked for free; no lock is shown again here.
	/// </summary>
	protected override void OnNotityPurchased ()
	{
		List<StoreTemplate> houselist = StoreTemplate.Lis("House"); 
		GameObject art = GameObject.Find("Art/House");
		for (int i = 0; i < houselist.Count; ++i) {
			if (Common.IsItemOwned(houselist[i].key) || WJUtils.IsGetFreeUnlocked(houselist[i].key)) {
				WJUtils.FindGameObjectByName(art, "Lock_"+houselist[i].key.Split(':')[1]).SetActive(false);
			}
		}
	}

	protected override PageNumber GetPageNum() {
		return PageNumber.MainScene;
	}
	
	/// <summary>
	/// Reuses the store-house click path; mHowToOpenStore is set after that call but is still in
	/// time, because the report happens only once the camera tween finishes.
	/// </summary>
	protected bool OnClickGold(DragObject sender) {
		OnClickEntity(GameObject.Find("Art/House/Store").GetComponent<DragObject>());
		Store.ShowPageType = Store.CurrentPgButton.Decorate;
		Store.NeedShowHandHint = false;
		mHowToOpenStore = "coin";
		mGold.HideTips();
		return false;
	}
	
	protected override void OnClickSetting() {
		Setting.ShowPanel(OnClickTakePhoto, delegate() {
			mHowToOpenStore = "menu";
			OnClickEntity(GameObject.Find ("Art/House/Store").GetComponent<DragObject>());
		});
	}
	
	protected bool OnEntityMoving(DragObject sender, Vector2 delta) {
		// Houses have CanDragMove off, so any movement is snapped back to its start.
		sender.GoBack(true);
		return false;
	}
	
	/// <summary>
	/// The camera pose is saved first so the store's close callback can tween back to it; touch and
	/// the coin counter stay disabled until then. Door goes to HomeScene, other houses to their
	/// name plus "Scene", e.g. "P003" loads "P003Scene".
	/// </summary>
	protected bool OnClickEntity(DragObject sender) {
		if (sender.gameObject.name != "Door") {
			// The touch animation plays once; OnAnimationCompletedWithName then returns the house
			// to its idle loop.
			sender.gameObject.GetComponent<Entity>().PlayAnimation("SC_BU_House_Touch",0,0.9f);
		}
		
		Common.PlaySoundEffect("HOME:002");
		mOldCameraRotation = mMoveZoomControl.transform.rotation;
		mOldCameraPosition = mMoveZoomControl.transform.position;
		
		SetSceneTouchEnable(false);
		mGold.gameObject.GetComponent<DragObject>().enabled = false;
		MoveCameraToHouse(sender.gameObject.name, delegate() {
			if (sender.gameObject.name == "Store") {
				
				Common.UmengEvent(Common.UmengEventType.storeOpen,mHowToOpenStore);
				mHowToOpenStore = "storeHouse";
				
				Store.ShowDialog(delegate() {
					SetSceneTouchEnable(false);
					TweenParms param = new TweenParms();
					param.Prop("position", mOldCameraPosition);
					param.Prop("rotation",mOldCameraRotation);
					param.Ease(EaseType.EaseOutCubic);
					param.OnComplete(delegate(){
						mMoveZoomControl.enabled = true;
						mMoveZoomControl.MoveEnabled = true;
						mMoveZoomControl.ZoomEnabled = true;
						SetSceneTouchEnable(true);
						mGold.gameObject.GetComponent<DragObject>().enabled = true;
						// Later store openings default to the House page; OnClickGold switches it
						// to Decorate before opening.
						Store.ShowPageType = Store.CurrentPgButton.House;
					});
              		HOTween.To(mMoveZoomControl.gameObject.transform, 0.6f, param);
				},
				delegate() {
					SetSceneTouchEnable(true);
				} );
			} else if (sender.gameObject.name == "Door") {
				GotoScene("HomeScene");	
			} else {
				GotoScene(sender.gameObject.name + "Scene");
			}
		} );
		return false;
	}
	
	protected bool OnTouchTree(DragObject obj) {
		// Tree children not listed below keep the white default tint.
		ParticleSystem ps = AutoDestructParticleSystem.Generate("Particles/TouchEffect/Hit_Leaves_2", obj.CalcHitPosInWorld());
		Color32 c = new Color32(0xFF,0xFF,0xFF,0xFF);
		if (obj.gameObject.name == "SC_PL_01") {
			c = new Color32(0x55,0xD2,0x15,0xFF);
		} else if (obj.gameObject.name == "SC_PL_02") {
			c = new Color32(0x77,0xB9,0x13,0xFF);
		} else if (obj.gameObject.name == "SC_PL_03") {
			c = new Color32(0xC5,0xA4,0x00,0xFF);
		} else if (obj.gameObject.name == "SC_PL_04") {
			c = new Color32(0xD2,0x4E,0x33,0xFF);
		} else if (obj.gameObject.name == "SC_PL_05") {
			c = new Color32(0x5A,0xDC,0x03,0xFF);
		} else if (obj.gameObject.name == "SC_PL_06") {
			c = new Color32(0x37,0xC3,0x32,0xFF);
		} else if (obj.gameObject.name == "SC_PL_07") {
			c = new Color32(0x2C,0xB4,0x2B,0xFF);
		}
		ps.startColor = c;
		Common.PlaySoundEffect("HOME:006");

		return false;
	}
	
	protected void AppendEventOnHouse(string houseName, DragObject.EventMoving moving, DragObject.EventClick click) {
		GameObject go = GameObject.Find(houseName);
		DragObject dg = go.AddComponent<DragObject>();
		dg.TouchEffectPositionBy = Vector3.zero;
		dg.TouchEffectRotationBy = Vector3.zero;
		dg.TouchEffectScaleBy = Vector3.one * 0.1f;
		dg.CanDragMove = false;
		dg.OnClick += click;
		dg.OnMoving += moving;
	}
	
	/// <summary>
	/// Subscribes to animation completion so a finished touch animation falls back to the looping
	/// idle.
	/// </summary>
	protected void AddEntityPlayBulidingIdle(string houseName, bool needAnimationCallback = true) {
		GameObject houseGO = GameObject.Find(houseName);
		houseGO.AddComponent<Entity>().PlayAnimation("SC_BU_House_Idle", WrapMode.Loop, 0, 0.9f);
		houseGO.GetComponent<Entity>().OnAnimationCompletedWithName += OnAnimationCompletedWithName;
	}
	
	protected void OnAnimationCompletedWithName(string name,Entity sender) {
		if ("SC_BU_House_Touch" == name) {
			sender.PlayAnimation("SC_BU_House_Idle",WrapMode.Loop,0,0.9f);
		}
	}
	
	protected void PlayUpgradeEffect() {
		// The effect object is destroyed after 5 seconds.
		GameObject go = (GameObject)Instantiate(Resources.Load("Particles/GameCompleted/EffectRoot"));
		WJUtils.FindGameObjectByName(go, "winner").SetActive(true);
		Destroy(go, 5);
		Common.PlaySoundEffect("HOME:003");
	}
	
	/// <summary>
	/// All three stars are first reset to the unlit texture with their effect off, then stars 1
	/// through rating + starNumPlus are lit. With rating 2 and starNumPlus -1 only Star_1 is lit,
	/// leaving Star_2 for EnterUpgrade; with rating 0 nothing is lit.
	/// </summary>
	protected void InitHouseStarState(PageNumber page, int starNumPlus = 0) {
		GameObject pageGO = GameObject.Find(page.ToString());
		GameObject starGO, starEffectGO;
		for (int i = 1; i <= 3; ++i) {
			starGO = WJUtils.FindGameObjectByNameInAllChildren(pageGO, "Star_" + i);
			starGO.renderer.material.mainTexture = Resources.Load<Texture>("Scene/Main/Texture/SC_Star_01_d");
			starEffectGO = WJUtils.FindGameObjectByNameInAllChildren(starGO, "StarEffect2");
			starEffectGO.SetActive(false);
		}
		
		int rating = Singleton<GameRating>.Instance.QueryRating(page);
		for (int i = 1; i <= rating + starNumPlus; ++i) {
			starGO = WJUtils.FindGameObjectByNameInAllChildren(pageGO, "Star_" + i);
			starGO.renderer.material.mainTexture = Resources.Load<Texture>("Scene/Main/Texture/SC_Star_02_d");
			starEffectGO = WJUtils.FindGameObjectByNameInAllChildren(starGO, "StarEffect2");
			starEffectGO.SetActive(true);
			starGO.AddComponent<DoStarIdle>();
		}
		
	}
	
	/// <summary>
	/// The camera controller is disabled so user input does not fight the tween; callers turn it
	/// back on when returning.
	/// </summary>
	protected void MoveCameraToHouse(string pagename, TweenDelegate.TweenCallback callback) {
		GameObject house = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Art"), pagename);
		GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Art"),"CamSign_" +pagename);
		
		mMoveZoomControl.enabled = false;
		TweenParms param = new TweenParms();
		param.Prop("position", go.transform.position);
		param.Prop("rotation",go.transform.rotation);
		param.Ease(EaseType.EaseOutCubic);
		param.OnComplete(delegate(){
			param = new TweenParms();
			// Second leg: after reaching CamSign_<name>, move one unit further along the direction
			// from the house to the sign, i.e. away from the house, then run the callback.
			param.Prop("position",go.transform.position + (go.transform.position - house.transform.position).normalized);
			param.OnComplete(callback);
			HOTween.To(mMoveZoomControl.gameObject.transform, 0.6f, param);
		});
       	HOTween.To(mMoveZoomControl.gameObject.transform, 1.2f, param);
	}
	
	protected void EnterUpgrade(PageNumber page) {
		GameObject pageGO = GameObject.Find(page.ToString());
		// Star_<rating> is the star just earned, e.g. rating 2 gives Star_2.
		GameObject star = WJUtils.FindGameObjectByNameInAllChildren(pageGO, "Star_" + Singleton<GameRating>.Instance.QueryRating(page));
		
		mOldCameraRotation = mMoveZoomControl.transform.rotation;
		mOldCameraPosition = mMoveZoomControl.transform.position;
		MainScene.LastUpgradePage = PageNumber.None;
		// Draws one star fewer than the rating so the newest star can be lit after the camera
		// arrives.
		InitHouseStarState(page, -1);
		SetSceneTouchEnable(false);
		MoveCameraToHouse(page.ToString(), delegate() {
			PlayUpgradeEffect();
			bool isFinalStar = false;
			WJUtils.FindGameObjectByNameInAllChildren(star, "StarEffect1").SetActive(true);
			star.renderer.material.mainTexture = Resources.Load<Texture>("Scene/Main/Texture/SC_Star_02_d");
			WJUtils.FindGameObjectByNameInAllChildren(star, "StarEffect2").SetActive(true);
			star.AddComponent<DoStarIdle>();
			// A rating of 3 means every star is won, which picks the shorter dialog argument, the
			// final-star text and a different sound.
			isFinalStar = (Singleton<GameRating>.Instance.QueryRating(page) == 3);
			
			mTuhaoDialog.Show(false, isFinalStar ? 3 : 6, isFinalStar ? "Wow, you have won all the stars, good job!" : "Yeah! You have won a star. The more stars you have, the more coins you will win.",
				isFinalStar ? "HOME:005" : "HOME:004",
				delegate() {
				TweenParms param = new TweenParms();
				param.Prop("position", mOldCameraPosition);
				param.Prop("rotation",mOldCameraRotation);
				param.Ease(EaseType.EaseOutCubic);
				param.OnComplete(delegate() {
					mMoveZoomControl.enabled = true;
					SetSceneTouchEnable(true);
				});
				HOTween.To(mMoveZoomControl.gameObject.transform, 1.5f, param);
			}, true);
		} );		
				   
	}
		
}
