using System;
using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Generated type. Do not edit.
/// </summary>
public class GameInfoTemplate
{
	public string key;
	public int Experience;
	public int GuestRewards;
	public string Sound;
	public string Description;
	

	protected static Dictionary<string, GameInfoTemplate> msData = new Dictionary<string, GameInfoTemplate>();
	protected static bool msIsInit = false;

	public static List<GameInfoTemplate> Lis(params object[] keys)
	{
		Dic ();
		string tempkey = string.Empty;
		foreach (var v in keys) {
			tempkey += v.ToString () + ":";
		}
		List<GameInfoTemplate> list = new List<GameInfoTemplate> (); 
		foreach (var dv in msData) {
			if ((dv.Key.ToString () + ":").StartsWith (tempkey)) {
				list.Add (dv.Value);
			}
		}
		return list;
	}

	public static Dictionary<string, GameInfoTemplate> Dic()
	{
		if(!msIsInit)
		{
			msIsInit = true;
			var temp = new GameInfoTemplate();
			temp.key =	"P001";
			temp.Experience =	80;
			temp.GuestRewards =	2;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"P002";
			temp.Experience =	80;
			temp.GuestRewards =	2;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"P003";
			temp.Experience =	80;
			temp.GuestRewards =	2;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"P004";
			temp.Experience =	100;
			temp.GuestRewards =	3;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"P005";
			temp.Experience =	100;
			temp.GuestRewards =	3;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"P006";
			temp.Experience =	120;
			temp.GuestRewards =	5;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"P007";
			temp.Experience =	100;
			temp.GuestRewards =	2;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"P008";
			temp.Experience =	120;
			temp.GuestRewards =	5;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"P009";
			temp.Experience =	70;
			temp.GuestRewards =	2;
			temp.Sound =	"general:017";
			temp.Description =	@"Oh, the customers will arrive soon. Let's get cooking!";
			msData.Add(temp.key, temp);
			temp = new GameInfoTemplate();
			temp.key =	"MainScene";
			temp.Experience =	0;
			temp.GuestRewards =	0;
			temp.Sound =	"general:015";
			temp.Description =	@"Wow, so many customers here! Let's go to help.";
			msData.Add(temp.key, temp);
		}
		return msData;
	}
	
	public static GameInfoTemplate Tem(params object[] keys)
	{
		Dic();
		StringBuilder tempKey = new StringBuilder(keys[0].ToString());
		if (keys.Length > 1) {
			for (int i = 1; i < keys.Length; i++) {
				tempKey.Append(":").Append(keys[i].ToString());
			}
		}
		GameInfoTemplate r = null;
		if (msData.TryGetValue(tempKey.ToString(), out r)) return r; 
		return null; 
	}
}
