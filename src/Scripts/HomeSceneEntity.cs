/*
 * Plays a random idle animation, Idle_01 to Idle_03, and picks another after each one finishes.
 */
using UnityEngine;

public class HomeSceneEntity : Entity 
{
	private void Start ()
	{
		PlayAnimation("Idle_0"+Random.Range(1, 4), 0.1f, 0.9f);
	}

	protected override void OnNotifyAnimationCompleted (string name)
	{
		base.OnNotifyAnimationCompleted (name);
        PlayAnimation("Idle_0" + Random.Range(1, 4), 0.1f, 0.9f);
    }
}
