/*
 * Reads and updates per-page progress kept in UserData under keys built from the page name. It
 * tracks experience capped at the template maximum, a 0 to 3 rating taken from the experience
 * ratio, a play counter, and a guest limit chosen from that counter. AddExperience and
 * AddPlayedTimes write back through the same keys their Query methods read.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameRating : Singleton<GameRating>
{
	public int QueryMaxExperience(PageNumber gamePage)
	{
		return GameInfoTemplate.Tem(gamePage).Experience;
	}

	public int QueryCurrentExperience(PageNumber gamePage)
	{
		return (int)Singleton<UserData>.Instance.GetValue(gamePage.ToString() + "CurrentExperience", 0);
	}

	public int AddExperience(PageNumber gamePage, int value)
	{
		int oldExperience = QueryCurrentExperience(gamePage);
		int newExperience = oldExperience + value;
		// Clamped to the template maximum, so any experience beyond it is dropped.
		newExperience = Mathf.Min(newExperience, QueryMaxExperience(gamePage));
		Singleton<UserData>.Instance.SetValue(gamePage.ToString() + "CurrentExperience", newExperience);
		return newExperience;
	}

	public int QueryRating(PageNumber gamePage)
	{
		int rating = 0;
		float currentExp = QueryCurrentExperience(gamePage);
		float maxExp = QueryMaxExperience(gamePage);
		// Example: 11 of 20 gives 0.55, which meets the rating-2 threshold but not 1.0, so the
		// rating is 2.
		float ratio = currentExp / maxExp;
		if (ratio >= GetRatio(3))
		{
			rating = 3;
		}
		else if (ratio >= GetRatio(2))
		{
			rating = 2;
		}
		else if (ratio >= GetRatio(1))
		{
			rating = 1;
		}
		return rating;
	}

	public float GetRatio(int Rating)
	{
		float ratio = 0;
		if (Rating <= 1)
		{
			ratio = 0.2f;
		}
		else if (Rating == 2)
		{
			ratio = 0.55f;
		}
		else
		{
			ratio = 1f;
		}
		return ratio;
	}

	public int QueryPlayedTimes(PageNumber gamePage)
	{
		return (int)Singleton<UserData>.Instance.GetValue(gamePage.ToString() + "_Played_Times", 0);
	}

	public int AddPlayedTimes(PageNumber gamePage)
	{
		int times = QueryPlayedTimes(gamePage) + 1;
		Singleton<UserData>.Instance.SetValue(gamePage.ToString() + "_Played_Times", times);
		return times;
	}

	public int QueryMaxGuest(PageNumber gamePage)
	{
		int count = 0;
		int times = QueryPlayedTimes(gamePage);
		List<PeopleCountTemplate> peopleCounts = PeopleCountTemplate.Lis(gamePage);
		if (peopleCounts.Count > 0)
		{
			// Defaults to the last entry's count. The loop picks the first entry whose PlayTimes
			// is at least the played count, and an empty list returns 0.
			count = peopleCounts[peopleCounts.Count - 1].Count;
			for (int i = 0; i < peopleCounts.Count; i++)
			{
				if ( times <= peopleCounts[i].PlayTimes)
				{
					count = peopleCounts[i].Count;
					break;
				}
			}
		}
		return count;
	}

}
