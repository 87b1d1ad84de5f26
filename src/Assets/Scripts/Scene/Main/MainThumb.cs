/*
 * Shows a thumbnail panel that slides in from the top, tweens a dedicated camera to the sign for a
 * decoration type, and slides out again after three seconds. The static ShowThumb creates the
 * panel from a prefab on first use and keeps it in sMainThumb; Hide clears that reference and
 * destroys the object, so the next call builds a new one.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MainThumb : MonoBehaviour {
	
	protected static MainThumb sMainThumb = null;
	
	public static void ShowThumb(DecorationType dt, TweenDelegate.TweenCallback oncomplete)  {
		if (sMainThumb == null) {

			GameObject panel = GameObject.Find("UI Root/Screen_Top");
			GameObject mainthumb = NGUITools.AddChild(panel, Resources.Load("UI/Common/Prefabs/MainThumb") as GameObject);
			sMainThumb = mainthumb.GetComponent<MainThumb>();
			// The panel is created at y 270 and Show slides it to y 0.
			sMainThumb.transform.localPosition = new Vector3(0,270,0);
			GameObject art = GameObject.Find("Art");
			if (art != null) {
				art = WJUtils.FindGameObjectByNameInAllChildren(art, "StoreThumCamera");
				if (art != null) {
					art.SetActive(true);
				}
			}
		}
		sMainThumb.Show(dt, oncomplete);
	}
	
	public static void HideThumb() {
		if (sMainThumb != null) {
			sMainThumb.Hide();
		}
	}
	
	public void Show(DecorationType dt, TweenDelegate.TweenCallback oncomplete) {
		// Cancelling the pending Hide lets repeated calls keep the panel up; each arrival
		// schedules a new 3-second Hide.
		CancelInvoke("Hide");
		GameObject cameraSign = GameObject.Find("Art/DecorationEffects/" + dt.ToString() + "CameraSign");
		GameObject cameraGo = GameObject.Find("Art");
		cameraGo = WJUtils.FindGameObjectByNameInAllChildren(cameraGo, "StoreThumCamera");
		// Any running tweens on the camera and the panel, including a slide-out started by Hide,
		// are killed before new ones start.
		HOTween.Kill(cameraGo.transform);
		HOTween.Kill(sMainThumb.transform);
		// A panel already at y 0 only moves the camera; otherwise it slides in first and the
		// camera moves after that.
		if (sMainThumb.transform.localPosition == Vector3.zero) {
			// If the camera is already at the sign, the tween is skipped and oncomplete runs at
			// once.
			if (cameraSign.transform.position == cameraGo.transform.position) {
				Invoke("Hide", 3f);
				oncomplete();
			} else {
				TweenParms p = new TweenParms();
				p.Prop("position", cameraSign.transform.position);
				p.Prop("rotation", cameraSign.transform.rotation);
				p.Ease(EaseType.Linear);
				p.OnComplete(delegate() { Invoke("Hide", 3f); oncomplete();});
				HOTween.To(cameraGo.transform, 0.6f, p);
			}
		} else {
			TweenParms param = new TweenParms();
			param.Prop("localPosition", Vector3.zero);
			param.Ease(EaseType.EaseOutBack);
			param.OnComplete(delegate() {
				if (cameraSign.transform.position == cameraGo.transform.position) {
					Invoke("Hide", 3f);
					oncomplete();
				} else {
					TweenParms p = new TweenParms();
					p.Prop("position", cameraSign.transform.position);
					p.Prop("rotation", cameraSign.transform.rotation);
					p.Ease(EaseType.Linear);
					p.OnComplete(delegate() { Invoke("Hide", 3f); oncomplete();});
					HOTween.To(cameraGo.transform, 0.6f, p);
				}
			});			
			HOTween.To(sMainThumb.transform, 0.6f, param);
		}
		
	}
	
	public void Hide() {
		CancelInvoke("Hide");
		HOTween.Kill(sMainThumb.transform);
		TweenParms param = new TweenParms();
		param.Prop("localPosition", new Vector3(0,256,0));
		param.Ease(EaseType.EaseOutBack);
		// After sliding to y 256 the thumbnail camera is turned off and the singleton cleared, so
		// ShowThumb will build a new panel.
		param.OnComplete(delegate() {
			GameObject art = GameObject.Find("Art");
			if (art != null) {
				art = WJUtils.FindGameObjectByNameInAllChildren(art, "StoreThumCamera");
				if (art != null) {
					art.SetActive(false);
				}
			}
			sMainThumb = null;
			Destroy(this.gameObject);
		});
		HOTween.To(sMainThumb.transform, 0.6f, param);
		
	}
	
}
