/*
 * Makes a UILabel count toward ResultValue, moving every TickTime seconds by a fraction of the
 * remaining gap.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class JumpyNumber : MonoBehaviour {

	public int ResultValue;	// 正常状态的数值
	public float TickTime = 0.1f;	// 结果数值的更新频率
	public float JumpyFactor = 0.2f;	// 这个值越大跳动越快
		
	protected int mValue;	// 从0增加到ResultValue的路途值

	protected float mTickDelta;

	public string PrefixStr = string.Empty;

	void Update()
	{
		mTickDelta += Time.deltaTime;
		if(mTickDelta > TickTime)
		{
			mTickDelta = 0;

			if(ResultValue != mValue)
			{
				int difference = ResultValue - mValue;
				// The step is JumpyFactor of the gap and at least 1, so it slows near the target.
				// From 0 to 100 with 0.2 the label reads 20, 36, 48 and so on, ending in steps of
				// 1.
				int step = Mathf.Max(1,(int)(Mathf.Abs(difference) * JumpyFactor));
				// Multiplying by the gap's sign lets the count also run downward.
				step *= difference / Mathf.Abs(difference);
				mValue += step;
			}
			GetComponent<UILabel>().text = PrefixStr + mValue.ToString();
		}
	}
}
