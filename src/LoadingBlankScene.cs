/*
 * Runs in an empty scene between loads to unload unused assets and force a garbage collection.
 */
using UnityEngine;

public class LoadingBlankScene : MonoBehaviour 
{
	void Start()
	{
		Debug.Log("Loading Blank Scene: release resources.");
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
