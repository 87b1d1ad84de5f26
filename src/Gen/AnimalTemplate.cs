using System;
using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Generated type. Do not edit.
/// </summary>
public class AnimalTemplate
{
	public string key;
	public string Prefab;
	public string Clothes;
	public string Glasses;
	public string Hat;
	public float StayTime;
	

	protected static Dictionary<string, AnimalTemplate> msData = new Dictionary<string, AnimalTemplate>();
	protected static bool msIsInit = false;

	public static List<AnimalTemplate> Lis(params object[] keys)
	{
		Dic ();
		string tempkey = string.Empty;
		foreach (var v in keys) {
			tempkey += v.ToString () + ":";
		}
		List<AnimalTemplate> list = new List<AnimalTemplate> (); 
		foreach (var dv in msData) {
			if ((dv.Key.ToString () + ":").StartsWith (tempkey)) {
				list.Add (dv.Value);
			}
		}
		return list;
	}

	public static Dictionary<string, AnimalTemplate> Dic()
	{
		if(!msIsInit)
		{
			msIsInit = true;
			var temp = new AnimalTemplate();
			temp.key =	"Dog";
			temp.Prefab =	"Entity/Prefab/CH_Dog";
			temp.Clothes =	"CH_Clothes_01:CH_Clothes_02";
			temp.Glasses =	"1:2:3:4:5:6::::::";
			temp.Hat =	"1:4:6::";
			temp.StayTime =	35f;
			msData.Add(temp.key, temp);
			temp = new AnimalTemplate();
			temp.key =	"Tuhao";
			temp.Prefab =	"Entity/Prefab/CH_Cat";
			temp.Clothes =	"CH_Clothes_03";
			temp.Glasses =	string.Empty;
			temp.Hat =	"8";
			temp.StayTime =	35f;
			msData.Add(temp.key, temp);
			temp = new AnimalTemplate();
			temp.key =	"Tortoise";
			temp.Prefab =	"Entity/Prefab/CH_Tortoise";
			temp.Clothes =	"CH_Clothes_01:CH_Clothes_02";
			temp.Glasses =	string.Empty;
			temp.Hat =	"5:6:7::";
			temp.StayTime =	35f;
			msData.Add(temp.key, temp);
			temp = new AnimalTemplate();
			temp.key =	"Raccon";
			temp.Prefab =	"Entity/Prefab/CH_Raccon";
			temp.Clothes =	"CH_Clothes_01:CH_Clothes_02";
			temp.Glasses =	"1:2:3:4:5:6::::::";
			temp.Hat =	"1:4:5:6:::";
			temp.StayTime =	35f;
			msData.Add(temp.key, temp);
			temp = new AnimalTemplate();
			temp.key =	"Monkey";
			temp.Prefab =	"Entity/Prefab/CH_Monkey";
			temp.Clothes =	"CH_Clothes_01:CH_Clothes_02";
			temp.Glasses =	"1:2:3:4:5:6::::::";
			temp.Hat =	"1:5:6:7:::";
			temp.StayTime =	35f;
			msData.Add(temp.key, temp);
			temp = new AnimalTemplate();
			temp.key =	"Cat";
			temp.Prefab =	"Entity/Prefab/CH_Cat";
			temp.Clothes =	"CH_Clothes_01:CH_Clothes_02";
			temp.Glasses =	"1:2:3:4:5:6::::::";
			temp.Hat =	"4:6:";
			temp.StayTime =	35f;
			msData.Add(temp.key, temp);
			temp = new AnimalTemplate();
			temp.key =	"Bunny";
			temp.Prefab =	"Entity/Prefab/CH_Bunny";
			temp.Clothes =	"CH_Clothes_01:CH_Clothes_02";
			temp.Glasses =	"1:2:3:4:5:6::::::";
			temp.Hat =	"1:4:6::";
			temp.StayTime =	35f;
			msData.Add(temp.key, temp);
		}
		return msData;
	}
	
	public static AnimalTemplate Tem(params object[] keys)
	{
		Dic();
		StringBuilder tempKey = new StringBuilder(keys[0].ToString());
		if (keys.Length > 1) {
			for (int i = 1; i < keys.Length; i++) {
				tempKey.Append(":").Append(keys[i].ToString());
			}
		}
		AnimalTemplate r = null;
		if (msData.TryGetValue(tempKey.ToString(), out r)) return r; 
		return null; 
	}
}
