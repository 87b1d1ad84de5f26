/*
 * Keeps the player's gold total in UserData and animates every change to it. Both PlusGold
 * overloads end in SetGold, which also pushes the new total to the JumpyNumber display. The first
 * overload spawns a floating signed label copied from that display. The second flies coin icons
 * from a scene object to GoldIcon and credits each coin through the first. CanShowTips, ShowTips
 * and HideTips drive a pop-up hint whose shake repeats on a timer until it is hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween.Plugins;
using Holoville.HOTween;

public class Gold : MonoBehaviour
{
	public JumpyNumber Number;
	public GameObject GoldIcon;
    public UISprite GoldTips;

	void Start ()
	{
		Number.ResultValue = GetGold();
	}

	public int GetGold()
	{
		return (int)Singleton<UserData>.Instance.GetValue("TorvilorGold", 0);
	}

	public void SetGold(int value)
	{
		Singleton<UserData>.Instance.SetValue("TorvilorGold", value);
		Number.ResultValue = GetGold();
	}

    /// <summary>
    /// True when at least one store item priced in gold is affordable and not yet owned; outside
    /// Christmas days, items flagged IsChristmas are skipped.
    /// </summary>
    public bool CanShowTips()
    {
	    bool result;
	    Dictionary<string, StoreTemplate> items;
	    result = false;
	    items = StoreTemplate.Dic();
		foreach(KeyValuePair<string, StoreTemplate> item in items)
		{
			if (item.Value.PaymentTypes == "TorvilorGold")
			{
				if (Common.IsChristmasDay())
				{
					if (item.Value.TorvilorGold <= GetGold() && !Common.IsItemOwned(item.Key))
					{
						result = true;
					}
				}
				else
				{
					if (item.Value.TorvilorGold <= GetGold() && !Common.IsItemOwned(item.Key) && !item.Value.IsChristmas)
					{
						result = true;
					}
				}
			}
		}
		return result;
    }

    public void ShowTips()
    {
	    TweenParms parms;
        GoldTips.gameObject.SetActive(true);
        GoldTips.alpha = 0.01f;
        GoldTips.transform.localScale = Vector3.one *0.01f;
        parms = new TweenParms();
        parms.Prop("alpha", 1f);
        HOTween.To(GoldTips, 0.3f, parms);
        parms = new TweenParms();
        parms.Prop("localScale", Vector3.one);
        parms.Ease(EaseType.EaseInOutBack);
        parms.OnComplete(delegate()
        {
            // Enabled only after the pop-in tween ends, so the two do not drive localScale at the
            // same time.
            GoldTips.gameObject.GetComponent<TweenScale>().enabled = true;
        });
        HOTween.To(GoldTips.transform, 0.3f, parms);
        // The first shake comes after 0.6 seconds, then one every 5 seconds until HideTips cancels
        // it.
        InvokeRepeating("OnShake", 0.6f, 5f);
    }

    public void HideTips()
    {
	    TweenParms parms;
        CancelInvoke("OnShake");
        // Stopped before the shrink tween so that it cannot fight the scale-out.
        GoldTips.gameObject.GetComponent<TweenScale>().enabled = false;
        parms = new TweenParms();
        parms.Prop("alpha", 0.01f);
        HOTween.To(GoldTips, 0.3f, parms);
        parms = new TweenParms();
        parms.Prop("localScale", Vector3.one * 0.01f);
        parms.Ease(EaseType.EaseInOutBack);
        parms.OnComplete(delegate()
        {
            GoldTips.gameObject.SetActive(false);
        });
        HOTween.To(GoldTips.transform, 0.3f, parms);
    }

	public void MinusGold(int count)
	{
		// The negative count is shown through Mathf.Abs with a "-" prefix, so a count of 5
		// displays as "-5" in red.
		PlusGold(-count, new Color(1f, 0.1f, 0f), "-", 1f, 0f, true);
	}

	public void PlusGold(int count, Color color, string prefix = "+", float effectSpeed = 1f, float delay = 0f, bool needsound = true)
	{
		TweenParms parms;
		// The sound plays even for a zero count, which returns right after; it is skipped if the
		// same effect is already playing.
		if (needsound && !Common.IsPlaySoundEffect("general:005"))
		{
			Common.PlaySoundEffect("general:005");
		}
		if (count == 0)
		{
			return;
		}
		// Without a delay the total changes at once; with a delay, the change waits until the
		// label has faded in.
		if (delay <= 0.01f)
		{
			SetGold(GetGold() + count);
		}
		GameObject copyGO = Instantiate(Number.gameObject) as GameObject;
		copyGO.transform.parent = Number.transform.parent;
		copyGO.layer = Number.gameObject.layer;
		copyGO.transform.localPosition = Number.transform.localPosition + new Vector3(0f, -10f, 0f);
		copyGO.transform.localRotation = Quaternion.identity;
		copyGO.transform.localScale = Vector3.one;
		UILabel copyLabel = copyGO.GetComponent<UILabel>();
		// The copy must not keep counting or color-tweening like the original display, so those
		// components are removed and only its UILabel is used.
		Destroy(copyGO.GetComponent<JumpyNumber>());
		Destroy(copyGO.GetComponent<TweenColor>());
		copyLabel.text = prefix + Mathf.Abs(count);
		copyLabel.color = color;
		copyLabel.alpha = 0.01f;
		parms = new TweenParms();
		parms.Delay(delay);
		parms.Prop("localPosition", copyLabel.transform.localPosition + new Vector3(0f, 60f, 0f));
		HOTween.To(copyLabel.transform, 0.3f * effectSpeed, parms);
		parms = new TweenParms();
		parms.Prop("alpha", 1f);
		parms.Delay(delay);
		// The label fades in, then applies any delayed gold and fades out over 0.15×effectSpeed
		// seconds before it is destroyed; meanwhile it rises 60 units over 0.3×effectSpeed.
		parms.OnComplete(delegate()
		{
			if (delay > 0.01f)
			{
				SetGold(GetGold() + count);
			}
			parms = new TweenParms();
			parms.Prop("alpha", 0.01f);
			parms.OnComplete(delegate()
			{
				Destroy(copyLabel.gameObject);
			});
			HOTween.To(copyLabel, 0.15f * effectSpeed, parms);
		});
		HOTween.To(copyLabel, 0.15f * effectSpeed, parms);
	}

	public void PlusGold(GameObject startPoint, int times, int eachcount, float goldscale = 0.6f, bool lowDepth = true)
	{
		Vector3 screenPosition;
		Camera startCamera;
		startCamera = QueryCamera(startPoint);
		// The start point is converted to screen space with its own camera and mapped back through
		// the UI camera, so scene objects and UI objects both land in GoldIcon's space.
		screenPosition = startCamera.WorldToScreenPoint(startPoint.transform.position);
		screenPosition.z = 0f;
		Vector3 endPt = GoldIcon.transform.position;
		Vector3 endScreenPosition = UICamera.mainCamera.WorldToScreenPoint(endPt);
		endScreenPosition.z = 0f;
		endPt = UICamera.mainCamera.ScreenToWorldPoint(endScreenPosition);
		// Each coin credits eachcount gold once its fade-in ends, so the coins add times ×
		// eachcount in total; a times of 3 with an eachcount of 5 adds 15.
		for (int i=0; i<times; i++)
		{
			Vector3 itemPosition = UICamera.mainCamera.ScreenToWorldPoint(
				screenPosition + new Vector3(Random.Range(-10f * goldscale, 10f * goldscale), 
				Random.Range(0f, 20f * goldscale), 0.0f));
			GameObject item = Instantiate(GoldIcon) as GameObject;
			item.transform.parent = GoldIcon.transform.parent;
			item.layer = GoldIcon.layer;
			item.transform.position = itemPosition;
			item.transform.localRotation = Quaternion.identity;
			item.transform.localScale = Vector3.one * goldscale;
			UISprite sprite = item.GetComponent<UISprite>();
			sprite.alpha = 0.001f;
			// With lowDepth, coins 0, 1 and 2 get depths -30, -29 and -28; otherwise they count
			// upward from ten below the copied sprite's depth.
			sprite.depth = lowDepth ? i-30 : sprite.depth-10+i;
			
			TweenParms parms = new TweenParms();
			parms.Prop("alpha", 1f);
			parms.OnComplete(delegate() 
			{    
				PlusGold(eachcount, new Color(0.6f, 1f, 0f), "+", 1f, 0f, true);
				parms = new TweenParms();
				parms.Prop("position", endPt);
				parms.Prop("localScale", Vector3.one);
				parms.OnComplete(delegate() 
				{    
					parms = new TweenParms();
					parms.Prop("localScale", Vector3.one * 2f);
					parms.Ease(EaseType.EaseInOutBack);
					HOTween.To(item.transform, 0.3f, parms);
					parms = new TweenParms();
					parms.Prop("alpha", 0.0f);
					parms.OnComplete(delegate() 
					{    
						Destroy(item);
					});
					HOTween.To(sprite, 0.3f, parms);
				});
				parms.Ease(EaseType.Linear);
				HOTween.To(item.transform, 0.4f, parms);
			});
			// Staggers the coins by 0.1 seconds each.
			parms.Delay(i * 0.1f);
			HOTween.To(sprite, 0.3f, parms);
		}
	}

	protected Camera QueryCamera(GameObject go)
	{
		Camera camera;
		// Objects under an NGUI UIRoot are projected with the UI camera; anything else uses
		// Camera.main.
		if (NGUITools.FindInParents<UIRoot>(go.transform) != null)
		{
			camera = UICamera.mainCamera;
		}
		else
		{
			camera = Camera.main;
		}
		return camera;
	}

    protected void OnShake()
    {
	    Sequence seq;
        Common.PlaySoundEffect("general:quest");
        seq = new Sequence();
        // The overshoots shrink from 6% to 2% with shorter steps each time, settling back at
        // normal scale after 0.38 seconds.
        seq.Append(HOTween.To(transform, 0.1f, "localScale", Vector3.one * 1.06f));
        seq.Append(HOTween.To(transform, 0.09f, "localScale", Vector3.one * 0.94f));
        seq.Append(HOTween.To(transform, 0.08f, "localScale", Vector3.one * 1.02f));
        seq.Append(HOTween.To(transform, 0.07f, "localScale", Vector3.one * 0.98f));
        seq.Append(HOTween.To(transform, 0.04f, "localScale", Vector3.one));
        seq.Play();
    }
}
