/*
 * Holds two waiting lines, left and right, of three slots each. Slot 0 sits at the given front
 * point, and each later slot sits one tileHeight further along z. Enqueue places a new guest at
 * the back of a line, GoForwardInQueue moves a guest up one slot, and Leavequeue frees only the
 * front slot, so a guest can leave only after reaching slot 0.
 */
using UnityEngine;

public class GuestQueueItem
{
	public Guest Target = null;
	public Vector3 Position = Vector3.zero;
}

public class GuestQueue
{
	protected const int mMaxQueueNum = 3;
	protected const float mMinEnqueueInterval = 2f;
	
	protected float mTimeRecord;
	protected GuestQueueItem[] mLeftQueue = new GuestQueueItem[mMaxQueueNum];
	protected GuestQueueItem[] mRightQueue = new GuestQueueItem[mMaxQueueNum];
	
	public void Init(Vector3 leftPoint, Vector3 rightPoint, float tileHeight)
	{
		// Far enough in the past that the first Enqueue passes the two-second throttle.
		mTimeRecord = -10f;
		for (int i=0; i<mMaxQueueNum; i++) 
		{
			mLeftQueue[i] = new GuestQueueItem();
			mRightQueue[i] = new GuestQueueItem();
			mLeftQueue[i].Position = leftPoint + new Vector3(0, 0, i * tileHeight);
			mRightQueue[i].Position = rightPoint + new Vector3(0, 0, i * tileHeight);
		}
	}
	
	public bool Enqueue(Guest guest)
	{
		int leftCount;
		int rightCount;
		// Only one attempt per two seconds is considered, and the timer resets even when both
		// lines are full and the call returns false.
		if (Time.time - mTimeRecord >= mMinEnqueueInterval) {
			mTimeRecord = Time.time;
			leftCount = 0;
			rightCount = 0;
			for (int i=0; i<mMaxQueueNum; i++)
			{
				if (mLeftQueue[i].Target != null) 
				{
					leftCount++;
				}
				if (mRightQueue[i].Target != null)
				{
					rightCount++;
				}
			}
			// An empty line takes the guest at its front slot, left before right; otherwise the
			// shorter line is used, with ties going left.
			if (leftCount == 0) 
			{
				mLeftQueue[0].Target = guest;
				return true;
			}
			else if (rightCount == 0)
			{
				mRightQueue[0].Target = guest;
				return true;
			}
			else 
			{
				if (leftCount <= rightCount)
				{
					// Scans from the back slot. An occupied back slot means the line is full;
					// otherwise the guest goes just behind the rearmost occupied slot. Example: if
					// only slot 1 is filled, the guest is placed in slot 2.
					for (int i=2; i>0; i--)
					{
						if (mLeftQueue[i].Target != null)
						{
							break;
						}
						else
						{
							if (mLeftQueue[i-1].Target != null) 
							{
								mLeftQueue[i].Target = guest;
								return true;
							}
						}
					}
				}
				else
				{
					for (int i=2; i>0; i--)
					{
						if (mRightQueue[i].Target != null)
						{
							break;
						}
						else
						{
							if (mRightQueue[i-1].Target != null) 
							{
								mRightQueue[i].Target = guest;
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Matches only the front slot of either line; a guest further back is not removed.
	/// </summary>
	public bool Leavequeue(Guest guest)
	{
		if (mLeftQueue[0].Target == guest) 
		{
			mLeftQueue[0].Target = null;
			return true;
		}
		else if (mRightQueue[0].Target == guest)
		{
			mRightQueue[0].Target = null;
			return true;
		}
		return false;
	}
	
	public bool CanGoForwardInQueue(Guest guest)
	{
		bool canGoForward = false;
		bool isLeft = IsInLeftQueue(guest);
		int idx = QueryIndexInQueue(guest);
		if (isLeft) 
		{
			canGoForward = (mLeftQueue[idx-1].Target == null);
		}
		else
		{
			canGoForward = (mRightQueue[idx-1].Target == null);
		}
		return canGoForward;
	}
	
	public void GoForwardInQueue(Guest guest)
	{
		bool isLeft = IsInLeftQueue(guest);
		int idx = QueryIndexInQueue(guest);
		if (isLeft) 
		{
			mLeftQueue[idx].Target = null;
			// Call CanGoForwardInQueue first, because this overwrites the slot ahead without
			// checking it.
			mLeftQueue[idx-1].Target = guest;
		}
		else
		{
			mRightQueue[idx].Target = null;
			mRightQueue[idx-1].Target = guest;
		}
	}
	
	public int QueryIndexInQueue(Guest guest)
	{
		int res = -1;
		for (int i=0; i<mMaxQueueNum; i++) 
		{
			// Returns the slot index in whichever line holds the guest, or -1 if neither line
			// does.
			if (mLeftQueue[i].Target == guest || mRightQueue[i].Target == guest) 
			{
				res = i;
				break;
			}
		}
		return res;
	}
	
	public GuestQueueItem QueryQueueItem(Guest guest)
	{
		GuestQueueItem res = null;
		for (int i=0; i<mMaxQueueNum; i++) 
		{
			if (mLeftQueue[i].Target == guest)
			{
				res = mLeftQueue[i];
				break;
			}
			else if (mRightQueue[i].Target == guest)
			{
				res = mRightQueue[i];
				break;
			}
		}
		return res;
	}
	
	public bool IsInLeftQueue(Guest guest)
	{
		bool res = false;
		for (int i=0; i<mMaxQueueNum; i++) 
		{
			res = (mLeftQueue[i].Target == guest);
			if (res)
			{
				break;
			}
		}
		return res;
	}
	
	public int QueryPeopleCount()
	{
		int count = 0;
		for (int i=0; i<mMaxQueueNum; i++) 
		{
			if (mLeftQueue[i].Target != null) 
			{
				count++;
			}
			if (mRightQueue[i].Target != null)
			{
				count++;
			}
		}
		return count;
	}
}
