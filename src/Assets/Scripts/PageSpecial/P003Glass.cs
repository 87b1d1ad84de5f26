/*
 * A drinking glass that the player fills and garnishes. Generate clones a hidden template glass
 * and grows it into view with Show, which calls back when the grow tween ends. The scene then
 * calls PourWater to fill the glass with the juice of the blended fruit, and PutDress when a
 * topping is dropped on it. Each of these sets a flag that CalcRecipe reads to build the recipe
 * compared against a guest's order. GenerateRecipeTips builds a separate sprite stack that shows
 * an ordered drink.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// 杯子。
/// </summary>
public class P003Glass : DragItem
{
	public UISprite Liquid;								// 液体。
	public UISprite Dress;								// 配料。
	public GameObject EffectPoint;						// 特效位置。
	
	/// <summary>
	/// Set by PourWater and PutDress as soon as they start, not when their tweens finish;
	/// CalcRecipe and the scene's drag handler read these flags.
	/// </summary>
	public bool IsPourWater = false;					// 是否倒过水。
	public bool IsPutDress = false;						// 是否添加过配料。
	/// <summary>
	/// Starts true while the glass sits under the machine; the scene's pour callback sets it false,
	/// and toppings are accepted only after that.
	/// </summary>
	public bool IsPlaced = true;						// 是否放到桌上。
	
	public static P003Glass Generate(TweenDelegate.TweenCallback onovershow)
	{
		// The template is found by name under Screen_Bottom and cloned, so the copy shares its
		// parent, layer and placement; it starts at a tenth of full scale so Show can grow it.
		GameObject go = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Screen_Bottom"), "glassTemplate");
		
		GameObject root = MonoBehaviour.Instantiate(go) as GameObject;
		root.SetActive(true);
		root.transform.parent = go.transform.parent;
		root.layer = go.layer;
		root.transform.localPosition = go.transform.localPosition;
		root.transform.localRotation = go.transform.localRotation;
		root.transform.localScale = Vector3.one * 0.1f;
		
		P003Glass glass = root.AddComponent<P003Glass>();

		glass.Show(onovershow);
		
		// mStartPos is taken from the glassposition marker, not from the template's own position.
		go = GameObject.Find("glassposition");
		glass.mStartPos = go.transform.localPosition;
		
		return glass;
	}

	/// <summary>
	/// Stacks liquid, topping and two glass sprites under one child object. Depths put glass001 (3)
	/// above the liquid and topping (2) and glass001a (0) behind them, and the topping is offset
	/// toward the rim. The parent of that child is returned.
	/// </summary>
	public static GameObject GenerateRecipeTips(UIAtlas atlas, string liquid, string dress)
	{
		GameObject go = new GameObject();
		
		go = NGUITools.AddChild(go);
		UISprite sprite = NGUITools.AddSprite(go, atlas, liquid);
		sprite.MakePixelPerfect();
		sprite.depth = 2;
		
		sprite = NGUITools.AddSprite(go, atlas, dress);
		sprite.MakePixelPerfect();
		sprite.depth = 2;
		sprite.transform.localPosition = new Vector3(-36f, 67f, 0f);
		
		sprite = NGUITools.AddSprite(go, atlas, "glass001");
		sprite.MakePixelPerfect();
		sprite.depth = 3;
		
		sprite = NGUITools.AddSprite(go, atlas, "glass001a");
		sprite.MakePixelPerfect();
		sprite.depth = 0;
		
		go.transform.localPosition = new Vector3(0f, 35f, 0f);


		return go.transform.parent.gameObject;
	}
	
	protected override void SuperAwake()
	{
		base.SuperAwake();
		
		Liquid = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "liquid").GetComponent<UISprite>();
		Dress = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "dress").GetComponent<UISprite>();
		EffectPoint = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "effectpoint");
		
		// Near-zero alpha keeps the empty liquid and topping invisible until PourWater or PutDress
		// reveals them.
		Liquid.alpha = 0.01f;
		Dress.alpha = 0.01f;
		
		TouchEffectPositionBy = new Vector3(0f, 5f, 0f);
		TouchEffectRotationBy = Vector3.zero;
		TouchEffectScaleBy = Vector3.zero;
		TouchIncreaseZorder = 6;
	}
	
	/// <summary>
	/// 揭幕并显示在主画面中间。
	/// </summary>
	public void Show(TweenDelegate.TweenCallback onovershow)
	{
		// Stays disabled while growing; the scene turns it back on only in the pour callback.
		enabled = false;
		
		TweenParms tp = new TweenParms();
        tp.Prop("localScale", Vector3.one);
		tp.OnComplete(onovershow);
		
		HOTween.To(gameObject.transform, 0.3f, tp);
	}
	
	/// <summary>
	/// 往杯子里放入配料。
	/// </summary>
	public void PutDress(DragItem item)
	{
		// The dragged item is reset to its go-back alpha and sent home at once, and a temporary
		// copy of its sprite flies into the glass in its place.
		UISprite sprite = item.gameObject.GetComponent<UISprite>();

		sprite.alpha = item.GobackSpriteAlpha;
		HOTween.Kill(sprite);
		item.GoBack(0, 0, true);
		
		UISprite itemSprite = new GameObject().AddComponent<UISprite>();
		itemSprite.gameObject.layer = item.gameObject.layer;
		itemSprite.transform.parent = item.transform.parent;
        itemSprite.transform.localPosition = item.transform.localPosition;
		itemSprite.transform.localRotation = item.transform.localRotation;
		itemSprite.transform.localScale = item.transform.localScale;
		itemSprite.depth = sprite.depth;
		itemSprite.atlas = sprite.atlas;
		itemSprite.spriteName = sprite.spriteName;
		itemSprite.MakePixelPerfect();
		
		TweenParms tp = new TweenParms();

        // After the 0.2 s flight, the Dress sprite pulses to double scale while fading out. When
        // the fade ends, it takes the new sprite name at full alpha and the temporary copy is
        // destroyed.
        tp.Prop("position", Dress.transform.position);

        tp.OnComplete(delegate() 
		{
			Common.PlaySoundEffect("general:put");
			tp = new TweenParms();
			tp.Prop("localScale", Vector3.one * 2);
			tp.Ease(EaseType.EaseInOutBack);
			HOTween.To(Dress.transform, 0.2f, tp);
			
			tp = new TweenParms();
			tp.Prop("alpha", 0.01f);
			tp.OnComplete(delegate()
			{
				Dress.alpha = 1f;
				Dress.transform.localScale = Vector3.one;
				Dress.spriteName = itemSprite.spriteName;
				MonoBehaviour.Destroy(itemSprite.gameObject);
			});
			HOTween.To(Dress, 0.2f, tp);
		});
		HOTween.To(itemSprite.transform, 0.2f, tp);
		
		IsPutDress = true;

	}
	
	/// <summary>
	/// 倒入一种颜色的液体。
	/// </summary>
	/// <param name="fruitName"></param>
	public void PourWater(string fruitName, TweenDelegate.TweenCallback callback)
	{
		// The liquid sprite comes from the last character of the fruit name; for example, fruit003
		// gives glass001_03, the same name the scene's recipes use.
		char c = fruitName[fruitName.Length - 1];
		string spriteName = "glass001_0" + c;
		
		Liquid.spriteName = spriteName;
		Liquid.MakePixelPerfect();
		// Fill and alpha both start at zero and tween up after a 0.5 s delay; the callback fires
		// when the 1.5 s fill ends.
		Liquid.fillAmount = 0f;
		Liquid.alpha = 0.001f;
		
		TweenParms tp = new TweenParms();
		tp.Prop("alpha", 1.0f);
		tp.Delay(0.5f);
		HOTween.To(Liquid, 0.9f, tp);
		
		tp = new TweenParms();
		tp.Prop("fillAmount", 1f);
		tp.OnComplete(callback);
		tp.Delay(0.5f);
		HOTween.To(Liquid, 1.5f, tp);
		
		// Tints are written with components from 0 to 255 and divided by 255 below; a sprite name
		// outside the eight listed stays white.
		Color tintColor = Color.white;
		if(spriteName == "glass001_01")
		{
			tintColor = new Color(62f, 33f, 135f, 255f);
		}
		else if(spriteName == "glass001_02")
		{
			tintColor = new Color(225f, 26f, 23f, 255f);
		}
		else if(spriteName == "glass001_03")
		{
			tintColor = new Color(84f, 0f, 135f, 255f);
		}
		else if(spriteName == "glass001_04")
		{
			tintColor = new Color(128f, 126f, 0f, 255f);
		}
		else if(spriteName == "glass001_05")
		{
			tintColor = new Color(78f, 135f, 0f, 255f);
		}
		else if(spriteName == "glass001_06")
		{
			tintColor = new Color(139f, 84f, 0f, 255f);
		}
		else if(spriteName == "glass001_07")
		{
			tintColor = new Color(255f, 255f, 255f, 255f);
		}
		else if(spriteName == "glass001_08")
		{
			tintColor = new Color(43f, 14f, 17f, 255f);
		}
		
		ParticleControl pc = ParticleControl.Generate(EffectPoint, Vector3.zero, "PourWater");
		ParticleRenderer pr = pc.gameObject.GetComponent<ParticleRenderer>();
		pr.material.SetColor("_TintColor", tintColor / 255f);

		pc.Emit (1.5f);

		IsPourWater = true;
	}
	
	/// <summary>
	/// 计算杯子是什么样的饮料。
	/// </summary>
	/// <returns></returns>
	public Recipe CalcRecipe()
	{

		// Keys are sprite names, so a glass with neither step yields an empty recipe and one with
		// both steps has two entries.
		Recipe recipe = new Recipe();

		if(IsPutDress)
		{
			recipe.Add(Dress.spriteName, 1);
		}
		
		if(IsPourWater)
		{
			recipe.Add(Liquid.spriteName, 1);
		}

		return recipe;
	}
}
