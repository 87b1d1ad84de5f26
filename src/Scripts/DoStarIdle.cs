/*
 * Gives a star an endless idle motion: a HOTween sequence pulses its scale up by 0.2 and back over
 * 1.2 seconds, while an added TweenRotation spins it about z. Start records the starting scale and
 * rotation so that OnDestroy can stop both tweens and put the transform back.
 */
using UnityEngine;
using Holoville.HOTween;

public class DoStarIdle : MonoBehaviour 
{
	protected Sequence mSeq;
	protected Vector3 mStarScale = Vector3.one;
	protected Vector3 mStarRotation = Vector3.zero;

	void Start ()
	{
		mStarScale = transform.localScale;
		mStarRotation = transform.localRotation.eulerAngles;
		mSeq = new Sequence();
		mSeq.Append(HOTween.To(transform, 0.6f, new TweenParms().Prop("localScale", mStarScale + new Vector3(0.2f, 0.2f, 0.2f))));
		mSeq.Append(HOTween.To(transform, 0.6f, new TweenParms().Prop("localScale", mStarScale)));
		mSeq.loops = -1;
		mSeq.PlayForward();
		TweenRotation rotation = gameObject.AddComponent<TweenRotation>();
		rotation.from = mStarRotation;
		rotation.to = mStarRotation + new Vector3(0f, 0f, 360f);
		rotation.style = UITweener.Style.Loop;
		// Random.Range with floats gives 3 to 10 seconds per turn, so stars spin out of step with
		// each other.
		rotation.duration = 3f + Random.Range(0f, 7f);
	}

	void OnDestroy()
	{
		TweenRotation rotation = gameObject.GetComponent<TweenRotation>();
		if (rotation != null)
		{
			Destroy(rotation);
		}
		if (mSeq != null)
		{
			mSeq.Kill();
			HOTween.Kill(gameObject.transform);
		}
		transform.localScale = mStarScale;
		transform.localRotation = Quaternion.Euler(mStarRotation);
	}
}
