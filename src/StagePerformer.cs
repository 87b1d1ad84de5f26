/*
 * Runs a small state machine: StagePerformer keeps named Stage objects and switches between them
 * inside its Update, which its owner must call each frame. SetNextStage only records the request,
 * except for None, which exits the current stage at once. The switch itself, with OnExit then
 * OnEnter, happens on the next unpaused Update.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Stage
{
	public Stage()
	{
		TickTime = 0f;
		LastStage = "None";
		Performer = null;
		Name = "None";
	}

	public virtual void OnEnter() { }
	public virtual void OnUpdate() { }
	public virtual void OnExit() { }
	public virtual void OnPause() { }
	public virtual void OnResume() { }

	public float TickTime { get; set; }
	public string LastStage { get; set; }
	public string Name { get; set; }
	public StagePerformer Performer { get; set; }
}

public class StagePerformer
{
	protected string mNextStage = "None";
	protected bool mIsPaused = false;
	
	protected Stage mCurStage = null;
	protected Dictionary<string, Stage> mStages = new Dictionary<string, Stage>();
	
	public void Pause()
	{
		if (!mIsPaused)
		{
			if (mCurStage != null)
				mCurStage.OnPause();
			
			mIsPaused = true;
		}
	}
	
	public void Resume()
	{
		if (mIsPaused)
		{
			if (mCurStage != null)
				mCurStage.OnResume();
			
			mIsPaused = false;
		}
	}

	public void Clear()
	{
		mCurStage = null;
		mNextStage = "None";
		mStages.Clear();
	}
	
	public void Update()
	{
		if (mIsPaused)
			return;
		
		if (mNextStage != "None")
		{
			// The incoming stage gets the previous stage's name, a zeroed timer, its registered
			// name and its owner; an unregistered name throws here.
			mStages[mNextStage].LastStage = (mCurStage == null) ? "None" : mCurStage.Name;
			mStages[mNextStage].TickTime = 0f;
			mStages[mNextStage].Name = mNextStage;
			mStages[mNextStage].Performer = this;
			
			string nextStage = mNextStage;
			
			if (mCurStage != null)
				mCurStage.OnExit();
			
			// Restoring the saved name means a SetNextStage call made inside OnExit is overridden
			// by the pending switch.
			mNextStage = nextStage;
			mCurStage = mStages[mNextStage];
			mNextStage = "None";
			
			mCurStage.OnEnter();
		}
		else if (mCurStage != null)
		{
			// A switching frame does not tick, so TickTime starts accumulating on the following
			// Update.
			mCurStage.TickTime += Time.deltaTime;
			mCurStage.OnUpdate();
		}
	}
	
	public Stage Add(string name, Stage stage)
	{
		mStages.Add(name, stage);
		return stage;
	}

	public void Remove(string name)
	{
		mStages.Remove(name);
	}

	public string GetCurStage()
	{
		return (mCurStage == null) ? "None" : mCurStage.Name;
	}
	
	public void SetNextStage(string name)
	{
		// Requesting the current stage does nothing, so its OnEnter is not rerun.
		if (name == GetCurStage())
			return;

		mNextStage = name;
		if (mNextStage == "None")
		{
			if (mCurStage != null)
				mCurStage.OnExit();
			
			mNextStage = "None";
			mCurStage = null;
		}
	}
}
