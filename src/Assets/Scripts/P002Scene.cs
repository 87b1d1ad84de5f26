/*
 * Runs a hotdog-making page: the player drops bread on a dish, grills a hotdog, moves it onto the
 * bread, optionally adds sauces, then drags the dish to a guest. Every accepted drop adds an entry
 * to mRecipe, and EatFood compares that against the guest's order. Two small state machines track
 * progress: the bread state gates what the dish accepts, and the hotdog state gates when sauce is
 * allowed. After serving or trashing, the dish is rebuilt from a hidden template, and the
 * rebuild's tween callback resets both states and clears the recipe.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Core;


/// <summary>
/// Drag handlers are wired up in the Init methods; each returns true once it has taken over a drop
/// and false to let the drag carry on.
/// </summary>
public class P002Scene: PBase {
	public UIAtlas P002UIAtlas;
	/// <summary>
	/// Start means the dish is empty, Putbread means bread is on it, and Completed means the hotdog
	/// is on the bread and the dish can be served.
	/// </summary>
	public enum P002BreadState {Start, Putbread, Completed}
	public enum P002HotdogState {Start, GridironToDish, Completed};
	/// <summary>
	/// Ingredients actually placed on the current dish, keyed by sprite name.
	/// </summary>
	protected Recipe mRecipe;
	protected P002BreadState mBreadState = P002BreadState.Start;
	protected P002HotdogState mHotdogState = P002HotdogState.Start;
	protected GameObject mFoodsMask;
	/// <summary>
	/// The live dish, a clone of "dishTemplate" that is replaced after each serve or trash.
	/// </summary>
	protected DragObject mDish;
	protected List<DragItem> mBreads;
	protected List<DragItem> mHotdog;
	protected List<DragItem> mSauceBottle = new List<DragItem>();
	[HideInInspector]
	public GameObject hotDogTemplate;
	private GameObject mDoneEffect;
	/// <summary>
	/// Only 0 lets a raw hotdog onto the grill; it goes to 1 on grilling and back to 0 when the
	/// hotdog reaches the dish, so the grill holds one hotdog at a time.
	/// </summary>
	private int hotDogCount = 0;
	/// <summary>
	/// Bottle names "001".."004" parse to 1..4, so 0 means no sauce has been applied yet.
	/// </summary>
	private int preSauceID = 0;
	private int currSauceID = 0;
	/// <summary>
	/// The grilled clone currently on the grill, whose drag events lead it to the dish.
	/// </summary>
	private DragItem mTmpHotDog = null;
	private bool bEatingFood = false;
	/// <summary>
	/// True while the dish is being dragged, which stops a hotdog from being dropped onto it
	/// mid-drag.
	/// </summary>
	private bool bMoveDish = false;
	
	/// <summary>
	/// The dish must exist before the state setters run, and the bread list must be filled before
	/// SetBreadState, which touches mBreads[0].
	/// </summary>
	override protected void InitGame(){
		base.InitGame();
		
		mRecipe = new Recipe();

		CreateDishByTemplate();
		InitSauceBottle();
		InitBreads();
		InitHotdog();
		SetBreadState(P002BreadState.Start);
		SetHotdogState(P002HotdogState.Start);
	}
	
	protected override PageNumber GetPageNum(){
		 return PageNumber.P002;
	}
	
	#region Tutorial Interface
	protected override void OnNotifyTakeoutTheTrashBegin(){
		base.OnNotifyTakeoutTheTrashBegin();
	}
	
	protected override void OnNotifyTakeoutTheTrashEnd(){
		base.OnNotifyTakeoutTheTrashEnd();
		
		// The old dish was taken away, so a fresh one is grown from the template, and the
		// ingredients disabled during the dish drag are re-enabled.
		CreateDishByTemplate();
		foreach(var bread in mBreads){
			bread.enabled = true;
		}
		foreach(var hotdog in mHotdog){
			hotdog.enabled = true;
		}
	}
	
	protected override void OnNotifyEatFoodBegin(bool issucceed, Guest guest){
		base.OnNotifyEatFoodBegin(issucceed, guest);
		
		CreateDishByTemplate();
		// Blocks sauce drops until the eating animation ends.
		bEatingFood = true;
	}
	
	protected override void OnNotifyEatFoodEnd(bool issucceed, Guest guest){
		base.OnNotifyEatFoodEnd(issucceed, guest);
		bEatingFood = false;
		
		foreach(var bread in mBreads){
			bread.enabled = true;
		}
		foreach(var hotdog in mHotdog){
			hotdog.enabled = true;
		}
	}
	
	protected override void OnNotifyGuideStart(){
		base.OnNotifyGuideStart();
		// Tutorial hint: drag the first bread onto the dish template.
		LaunchGuideMove(GameObject.Find("bread001"), new Vector3(0.02f, 0.01f, 0f), 
			WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "dishTemplate"), new Vector3(0.1f, 0f, 0f), new Vector3(-0.05f, 0.07f, 0f), 0.8f, false);
	}
	
	protected override void OnNotifyGohome(){
		// Stops the grilling sound, which otherwise keeps playing until the grill coroutine
		// finishes.
		Common.StopSoundEffect("P002:003");
	}
	
	/// <summary>
	/// Builds the guest's order. Bread and hotdog are always included, and bread003 is drawn only
	/// as an image, not added to the recipe. Up to two sauces are then picked at random.
	/// </summary>
	protected override void OnNotifyShowRecipe(out GameObject content, out float scale, out Recipe recipe){
		string[] sprites = {"breadSauce001", "breadSauce002", "breadSauce003", "breadSauce004", "hotdog_1", "bread001", "bread003", "none"};
		
		recipe = new Recipe();
		recipe.Add(sprites[5],1);
		recipe.Add(sprites[4],1);
		
		content = new GameObject();
		UISprite sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P002UIAtlas, sprites[5]);
		sprite.MakePixelPerfect();
		sprite.gameObject.transform.localPosition = new Vector3(0, 20, 0);
		sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P002UIAtlas, sprites[4]);
		sprite.MakePixelPerfect();
		sprite.gameObject.transform.localPosition = new Vector3(0, 30, 0);
		sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P002UIAtlas, sprites[6]);
		sprite.MakePixelPerfect();
		sprite.gameObject.transform.localPosition = new Vector3(0, 40, 0);
		
		// Unity's integer Random.Range excludes its maximum, so sauceCount is 1 or 2, sauceIndex
		// is 0..4 with 4 meaning no sauce, and the two-sauce indices are 0..3.
		int sauceCount = UnityEngine.Random.Range(1,3);
		int sauceIndex = UnityEngine.Random.Range(0,5);
		int firstSauceIndex = UnityEngine.Random.Range(0,4);
		int secondSauceIndex = UnityEngine.Random.Range(0,4);
		
		// In the tutorial, the order is forced to have no sauce.
		if(IsNewbieGuiding()){
			sauceCount = 1;
			sauceIndex = 4;
		}
		
		switch(sauceCount){
		case 1:
			if(sauceIndex == 4)
				break;
			sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P002UIAtlas, sprites[sauceIndex]);
			sprite.gameObject.transform.localPosition = new Vector3(0,25,0);
			sprite.MakePixelPerfect();
			recipe.Add(sprites[sauceIndex],1);
			break;
		case 2:
			// If both random picks are the same sauce, the order gets no sauce at all. For
			// example, 2 and 2 add nothing, while 0 and 3 add breadSauce001 and breadSauce004.
			if(firstSauceIndex == secondSauceIndex)
				break;
			sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P002UIAtlas, sprites[firstSauceIndex]);
			sprite.gameObject.transform.localPosition = new Vector3(0,32,0);
			sprite.MakePixelPerfect();
			recipe.Add(sprites[firstSauceIndex],1);
			
			sprite = NGUITools.AddSprite(NGUITools.AddChild(content), P002UIAtlas, sprites[secondSauceIndex]);
			sprite.gameObject.transform.localPosition = new Vector3(0,13,0);
			sprite.MakePixelPerfect();
			recipe.Add(sprites[secondSauceIndex],1);			
			break;
		}

		scale = 0.5f;
	}
	#endregion
	
	#region Food Making
	/// <summary>
	/// Dropping a completed dish on a guest serves it. Otherwise, a dish holding anything is passed
	/// to TakeoutTheTrash. While the dish is dragged, bread and hotdogs are disabled so they can't
	/// be dropped at the same time.
	/// </summary>
	protected bool OnDishMoving(DragObject obj, Vector2 delta){
		if(mBreadState == P002BreadState.Completed && EatFood(obj, mRecipe))
			return true;
			
		if(mBreadState != P002BreadState.Start){
			TakeoutTheTrash(obj);
		}
		foreach(var bread in mBreads){
			bread.enabled = false;
		}
		foreach(var hotdog in mHotdog){
			hotdog.enabled = false;
		}
		bMoveDish = true;
		
		return false;
	}
	
    /// <summary>
    /// Undoes the lockout set in OnDishMoving when the dish returns to its slot.
    /// </summary>
    protected bool OnDishGoBack(DragObject obj){
		foreach(var bread in mBreads){
			bread.enabled = true;
		}
		foreach(var hotdog in mHotdog){
			hotdog.enabled = true;
		}
		bMoveDish = false;
        return false;
    }
	
	/// <summary>
	/// Applies a sauce when the bottle is dragged within 100 screen units of the dish.
	/// </summary>
	protected bool OnSauceBottleMoving(DragObject obj, Vector2 delta){
		DragItem currBottle = obj as DragItem;
		currSauceID = int.Parse(currBottle.name);
		//判断覆盖上一个酱料优化
		if(currSauceID == preSauceID)
			return false;
		// Sauce is accepted only if the recipe's quantity query for the sauce prefix is at most 1,
		// no guest is eating, and the hotdog is already on the dish.
		if(mRecipe.QueryTypeQuantity("breadSauce00") <= 1 && !bEatingFood && mHotdogState == P002HotdogState.Completed && currBottle.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100)){
			// The dish and all four bottles are locked until the pour animation ends, so neither
			// can be dragged mid-pour.
			mDish.enabled = false;
			for(int i = 1; i <= 4; i++){
				mSauceBottle[i-1].enabled = false;
			}
			currBottle.enabled = false;
			currBottle.RemoveEventFocus();
			mRecipe.Add("breadSauce"+currBottle.gameObject.name, 1);
			// Runs after the sauce has faded in: it returns the bottle, unlocks the bottles and
			// remembers this bottle for the repeat check. The dish itself is unlocked in
			// OnSauceBottlGoBack.
			AddSauceToDish(currBottle.gameObject, delegate {
				currBottle.enabled = true;
				currBottle.GoBack(true);
				for(int i = 1; i <= 4; i++){
					mSauceBottle[i-1].enabled = true;
				}
				preSauceID = int.Parse(currBottle.name);
			});
			return true;
		}
		return false;
	}
	
	protected bool OnSauceBottlGoBack(DragObject obj){
		mDish.enabled = true;
		return false;
	}
	
	/// <summary>
	/// Only the first bread drop on an empty dish counts. The dragged bread is cloned into the dish
	/// and the original snaps back to its slot.
	/// </summary>
	protected bool OnBreadMoving(DragObject obj, Vector2 delta){
		DragItem currBread = obj as DragItem;
		
		
		if(mBreadState == P002BreadState.Start && currBread.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 100)){
			GameObject breadForDish = CloneAndRestoreDragItem(currBread);
			PutInDish(breadForDish);
			// Removes the drag component and collider so the bread on the dish can't be picked up
			// again.
			GameObject.Destroy(breadForDish.GetComponent<DragObject>());
			GameObject.Destroy(breadForDish.GetComponent<Collider>());
			mRecipe.Add("bread001", 1);
			SetBreadState(P002BreadState.Putbread);
			breadForDish.transform.FindChild("bread001").GetComponent<UISprite>().depth = 2;
			breadForDish.transform.localRotation = Quaternion.identity;
			
			// Points the tutorial from the hotdog to the grill.
			LaunchGuideMove(GameObject.Find("hotdog001"), new Vector3(0.1f, -0.1f, 0f), hotDogTemplate, Vector3.zero, new Vector3(0f, 0f, 0f), 1f, false);
			Common.PlaySoundEffect("general:put");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Drops a raw hotdog within 80 units of the grill and starts cooking a clone there.
	/// </summary>
	protected bool OnHotdogMoveToGridiron(DragObject obj, Vector2 delta){
		DragItem currHotdog = obj as DragItem;

		if(hotDogCount == 0 && currHotdog.IsTriggerPointsInCircularRegionByScreenCoord(hotDogTemplate, 80)){
			GameObject hotdog = CloneAndRestoreDragItem(currHotdog);
			hotdog.GetComponent<DragItem>().GobackSpriteAlpha = 1f;
			hotdog.GetComponent<DragItem>().GobackSpriteName = "hotdog_1";
			hotdog.GetComponent<DragItem>().TouchSpriteName = "hotdog_1";
			// The collider stays off until PutInGridiron finishes cooking, so the hotdog can't be
			// dragged while raw.
			hotdog.GetComponent<BoxCollider>().enabled = false;
			StartCoroutine(PutInGridiron(hotdog, hotdog.GetComponent<DragItem>()));

			mTmpHotDog = hotdog.GetComponent<DragItem>();
			// The grill clone gets its own handlers, so its next drag targets the dish rather than
			// the grill.
			mTmpHotDog.OnMoving += new DragObject.EventMoving(OnHotdogMoveToDish);
			mTmpHotDog.OnTouchBegin += new DragObject.EventTouchBegin(StartMoveHotdog);
			mTmpHotDog.OnGoBack += new DragObject.EventGoBack(HotdogGoBack);

			mTmpHotDog.gameObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			Common.PlaySoundEffect("P002:002");

			hotDogCount++;
			return true;
		}
		return false;
	}
	
	protected bool OnHotdogMoveToDish(DragObject obj, Vector2 delta){
		DragItem currHotdog = obj as DragItem;
		// Requires bread on a dish that isn't being dragged. The placed object is mTmpHotDog, the
		// single grilled hotdog.
		if (!bMoveDish && mBreadState == P002BreadState.Putbread 
		    && currHotdog.IsTriggerPointsInCircularRegionByScreenCoord(mDish.gameObject, 80)){
			PutInDish(mTmpHotDog.gameObject);
			GameObject.Destroy(mTmpHotDog.GetComponent<DragObject>());
			GameObject.Destroy(mTmpHotDog.GetComponent<Collider>());
			mRecipe.Add("hotdog_1", 1);
			SetHotdogState(P002HotdogState.Completed);
			// The hotdog completes the dish, which allows sauce and serving.
			SetBreadState(P002BreadState.Completed);
			
			if(mGuide != null){
				LaunchGuideMove(mDish.gameObject, new Vector3(0.1f, -0.1f, 0f), 
					QueryReadyGuest().MouthLocation, new Vector3(0.07f, -0.07f, 0), new Vector3(0f, 0.05f, 0f), 1.3f, false);
			}
			hotDogCount--;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Hides the "done" effect while the grilled hotdog is held and shows it again in HotdogGoBack
	/// when the hotdog returns.
	/// </summary>
	protected bool StartMoveHotdog(DragObject obj){
		mDoneEffect.SetActive(false);
		Common.PlaySoundEffect("P002:004");
		return false;
	}
	
	protected bool HotdogGoBack(DragObject obj){
		mDoneEffect.SetActive(true);
		return false;
	}
	
	/// <summary>
	/// Entering Start empties the recipe, unlocks the first bread and resets the sauce repeat
	/// check.
	/// </summary>
	protected void SetBreadState(P002BreadState state){
		switch(state){
		case P002BreadState.Start:
			mRecipe.Clear();
			mBreads[0].GetComponent<BoxCollider>().enabled = true;
			preSauceID = 0;
			currSauceID = 0;
			break;
		}
		mBreadState = state;
	}
	
	protected void SetHotdogState(P002HotdogState state){
		switch(state){
		case P002HotdogState.Start:
			mRecipe.Clear();
			preSauceID = 0;
			currSauceID = 0;
			break;
		// With the hotdog placed, the first bread's collider is turned off so it can't be dragged
		// again.
		case P002HotdogState.Completed:
			mBreads[0].GetComponent<BoxCollider>().enabled = false;
			break;
		}
		mHotdogState = state;
	}
	
	protected void InitSauceBottle(){
		for(int i = 1; i <= 4; i++){
			// Bottles are the children "001".."004" of the "breadSauce" object; their names later
			// form sprite and recipe keys such as "breadSauce001".
			mSauceBottle.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("breadSauce"), "00"+i.ToString()).GetComponent<DragItem>());
			mSauceBottle[i-1].OnMoving += new DragObject.EventMoving(OnSauceBottleMoving);
			mSauceBottle[i-1].OnGoBack += new DragObject.EventGoBack(OnSauceBottlGoBack);
		}
	}
	
	protected void InitBreads(){
		mBreads = new List< DragItem > ();
		for(int i = 1; i <= 3; i++){
			mBreads.Add(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "bread00"+i.ToString()).GetComponent<DragItem>());
			mBreads[i-1].OnMoving += new DragObject.EventMoving(OnBreadMoving);
		}
	}
	
	protected void InitHotdog(){
		mHotdog = new List< DragItem > ();
		for(int i = 1; i <= 2; i++){
			mHotdog.Add(GameObject.Find("hotdog00"+i.ToString()).GetComponent<DragItem>());
			mHotdog[i-1].OnMoving += new DragObject.EventMoving(OnHotdogMoveToGridiron);
		}
	}
	
	/// <summary>
	/// The new dish starts at one tenth of the template's scale and disabled. It grows to full size
	/// in 0.3 s, and only then is enabled and both states reset, which also clears the recipe.
	/// </summary>
	protected void CreateDishByTemplate(){
		GameObject dishTemplate = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "dishTemplate");
		mDish = (Instantiate(dishTemplate) as GameObject).GetComponent<DragObject>();
		mDish.OnMoving += new DragObject.EventMoving(OnDishMoving);
		mDish.OnGoBack += new DragObject.EventGoBack(OnDishGoBack);
		mDish.transform.parent = dishTemplate.transform.parent;
		mDish.transform.localScale = Vector3.one * 0.1f;
		mDish.transform.localRotation = dishTemplate.transform.localRotation;
		mDish.transform.localPosition = dishTemplate.transform.localPosition;
		mDish.gameObject.SetActive(true);
		mDish.enabled = false;
		
		TweenParms param = new TweenParms();
		param.Prop ("localScale", dishTemplate.transform.localScale);
		param.OnComplete (() => {
			mDish.enabled = true;
			SetBreadState(P002BreadState.Start);
			SetHotdogState(P002HotdogState.Start);
		});
		param.Ease (EaseType.EaseOutBack);
		HOTween.To (mDish.transform, 0.3f, param);
		
		bMoveDish = false;
	}
	
	/// <summary>
	/// Leaves a copy where the item was dropped and instantly sends the original back to its slot.
	/// The copy keeps the touch alpha; the original's running sprite tweens are killed before its
	/// rest alpha is restored.
	/// </summary>
	protected GameObject CloneAndRestoreDragItem(DragItem obj){
		GameObject retobj = Instantiate(obj.gameObject) as GameObject;
		
		retobj.transform.parent = obj.transform.parent;
		retobj.transform.localScale = obj.transform.localScale;
		retobj.transform.localRotation = obj.transform.localRotation;
		retobj.transform.localPosition = obj.transform.localPosition;
		
		obj.GoBack(0f, 0f, true);
		
		UISprite sprite = retobj.GetComponent<UISprite>();
		if(sprite != null){
			sprite.alpha = obj.TouchSpriteAlpha;
		}
		sprite = obj.GetComponent<UISprite>();
		if(sprite != null){
			HOTween.Kill(sprite);
			sprite.alpha = obj.GobackSpriteAlpha;
		}
		
		return retobj;
	}
	
	protected void PutInDish(GameObject go){
		GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
		go.transform.parent = container.transform;
		
		TweenParms param = new TweenParms();
		// Stacks items by child index, 5 units apart: bread as the first child lands at y 0 and
		// the hotdog as the second at y 5.
		param.Prop ("localPosition", new Vector3(0, (container.transform.childCount - 1) * 5, 0));
		param.Prop ("localScale", Vector3.one);
		HOTween.To (go.transform, 0.2f, param);
		
		UISprite sprite = go.GetComponent<UISprite>();
		if(sprite != null){
			sprite.depth = 1;
		}
	}
	
	/// <summary>
	/// Parents the hotdog to the grill and plays the grilling particles and sound for 2 seconds. It
	/// then swaps in the cooked sprite, shows the "food_done" effect, enables dragging and points
	/// the tutorial at the dish.
	/// </summary>
	protected IEnumerator PutInGridiron(GameObject go, DragItem obj){
		GameObject container = WJUtils.FindGameObjectByName(hotDogTemplate, "container");
		go.transform.parent = container.transform;
		
		TweenParms param = new TweenParms();
		param.Prop ("localPosition", new Vector3(0, (container.transform.childCount - 1) * 20, 0));
		param.Prop ("localScale", Vector3.one);
		HOTween.To (go.transform, 0.2f, param);
		
		UISprite sprite = go.GetComponent<UISprite>();
		if(sprite != null){
			sprite.depth = 1;
		}
		ParticleControl pc = ParticleControl.Generate(obj.gameObject, Vector3.zero, "food_bbq");
		pc.gameObject.AddComponent<RenderQueueAdjust>().RenderQueue = 3006;
		pc.EmitTime = 2.0f;
		// 由于无需点击直接转变状态，此处主动让指引进入等待，期间暂停指引提示。
		LaunchGuideWaiting();	//由于在无需点击直接转变状态，此处主动设定guide状态，禁用指引	
		Common.PlaySoundEffect("P002:003");
		
		yield return new WaitForSeconds(2.0f);
		sprite.spriteName = "hotdog_1";
		GameObject tmpDone = ParticleControl.Generate(obj.gameObject, Vector3.zero, "food_done").gameObject;
		tmpDone.AddComponent<RenderQueueAdjust>().RenderQueue = 3005;
		if(!tmpDone.activeSelf)
			tmpDone.SetActive(true);
		// Kept so StartMoveHotdog and HotdogGoBack can hide and show this effect.
		mDoneEffect = tmpDone;
		go.GetComponent<BoxCollider>().enabled = true;
		
		LaunchGuideMove(hotDogTemplate, new Vector3(0.1f, 0f, 0f), 
			mDish.gameObject, new Vector3(0.1f, -0.05f, 0f), new Vector3(0f, 0.1f, 0f), 1f, false);
		Common.StopSoundEffect("P002:003");
	}
	
	/// <summary>
	/// Swings the bottle to a point above the top item on the dish, tilted -160 degrees. It then
	/// shakes the bottle, adds a sauce sprite that fades in, and calls oncompleted after the fade.
	/// </summary>
	protected void AddSauceToDish(GameObject bottle, TweenDelegate.TweenCallback oncompleted){
		GameObject container = WJUtils.FindGameObjectByName(mDish.gameObject, "container");
		TweenParms param = new TweenParms();
		param.Prop("position", container.transform.GetChild(container.transform.childCount - 1).position + new Vector3(-0.08f, 0.35f, 0f));
		param.Prop("localRotation", new Vector3(0, 0, -160));
		param.OnComplete(delegate{
			Sequence seq = new Sequence();
			// The shake positions are captured after the swing, so each loop dips 0.1 down and
			// returns to the tilted pose.
			seq.Append(HOTween.To(bottle.transform, 0.1f, new TweenParms().Prop("position", bottle.transform.position - new Vector3(0, 0.1f, 0))));
			seq.Append(HOTween.To(bottle.transform, 0.15f, new TweenParms().Prop("position", bottle.transform.position)));
			seq.loops = 3;
			seq.Play();
			
			GameObject sauce = Instantiate(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "sauceTemplate")) as GameObject;
			sauce.transform.parent = container.transform;
			// The sauce is already parented, so the count includes it: with bread, hotdog and
			// sauce, the count is 3, giving y = 2*20-50 = -10.
			sauce.transform.localPosition = new Vector3(0, (container.transform.childCount - 1) * 20 - 50, 0);
			sauce.transform.localScale = Vector3.one;
			sauce.transform.localRotation = Quaternion.identity;
			sauce.SetActive(true);
			
			UISprite sprite = sauce.GetComponent<UISprite>();
			if(sprite != null){
				Common.PlaySoundEffect("P002:008");
				sprite.spriteName = "breadSauce" + bottle.name;
				// Depth grows with each child, so later sauces draw above earlier ones.
				sprite.depth = mDish.GetComponent<UISprite>().depth + container.transform.childCount;
				sprite.alpha = 0f;
				param = new TweenParms();
				param.Prop("localScale", Vector3.one);
				HOTween.To(sprite.transform, 0.5f, param);
				param = new TweenParms();
				param.Prop("alpha", 1f);
				param.OnComplete(oncompleted);
				HOTween.To(sprite, 1f, param);
			}
		});
		HOTween.To(bottle.transform, 0.5f, param);
	}
	#endregion
}
