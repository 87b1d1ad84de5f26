/*
 * Plays a press animation and, optionally, a sound whenever the NGUI button on the same object is
 * clicked. It builds the Animation component on first use from a clip loaded from Resources.
 */
using UnityEngine;

public class ButtonEffect : MonoBehaviour {
    public bool NeedSoundEffect = true;

    void Start() {
        UIButton btn = gameObject.GetComponent<UIButton>();
        if (btn != null) {
            // The handler is bound by its method name as a string, so OnButtonEffect must keep
            // exactly that name.
            btn.onClick.Add(new EventDelegate(this, "OnButtonEffect"));
        }
    }

    void OnButtonEffect() {
        Animation animation = gameObject.GetComponent<Animation>();
        if (animation == null) {
            animation = gameObject.AddComponent<Animation>();
            animation.clip = Instantiate( Resources.Load("UI/Base/Animation/Button") ) as AnimationClip;
            animation.AddClip( animation.clip, "Button(Clone)" );
        }

        animation.Play();

        if (NeedSoundEffect) {
            Common.PlaySoundEffect( "general:001" );
        }
    }
}
