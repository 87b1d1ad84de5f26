using UnityEngine;
using System.Collections.Generic;

public class GameRating : Singleton<GameRating>
{
	public int QueryMaxExperience(PageNumber gamePage)
	{
		GameInfoTemplate template;
		template = GameInfoTemplate.Tem(gamePage);
		return template.Experience;
	}

	public int QueryCurrentExperience(PageNumber gamePage)
	{
		int exp;
		exp = (int)Singleton<UserData>.Instance.GetValue(gamePage.ToString() + "CurrentExperience", 0);
		return exp;
	}

	public int AddExperience(PageNumber gamePage, int value)
	{
		int oldExperience;
		int newExperience;
		oldExperience = QueryCurrentExperience(gamePage);
		newExperience = oldExperience + value;
		newExperience = Mathf.Min(newExperience, QueryMaxExperience(gamePage));
		Singleton<UserData>.Instance.SetValue(gamePage.ToString() + "CurrentExperience", newExperience);
		return newExperience;
	}

	public int QueryRating(PageNumber gamePage)
	{
		int rating;
		float currentExp;
		float maxExp;
		float ratio;
		rating = 0;
		currentExp = QueryCurrentExperience(gamePage);
		maxExp = QueryMaxExperience(gamePage);
		ratio = currentExp / maxExp;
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
		float ratio;
		ratio = 0;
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
		int times;
		times = (int)Singleton<UserData>.Instance.GetValue(gamePage.ToString() + "_Played_Times", 0);
		return times;
	}

	public int AddPlayedTimes(PageNumber gamePage)
	{
		int times;
		times = QueryPlayedTimes(gamePage) + 1;
		Singleton<UserData>.Instance.SetValue(gamePage.ToString() + "_Played_Times", times);
		return times;
	}

	public int QueryMaxGuest(PageNumber gamePage)
	{
		List<PeopleCountTemplate> arr;
		int count;
		int times;
		count = 0;
		times = 0;
		times = QueryPlayedTimes(gamePage);
		arr = PeopleCountTemplate.Lis(gamePage);
		if (arr.Count > 0)
		{
			count = arr[arr.Count - 1].Count;
			for (int i = 0; i < arr.Count; i++)
			{
				if ( times <= arr[i].PlayTimes)
				{
					count = arr[i].Count;
					break;
				}
			}
		}
		return count;
	}

}
