/*
 * Holds a fixed, in-code table of animal templates, each with a prefab resource path, colon-joined
 * Clothes, Glasses and Hat strings, and a stay time. Dic fills the shared static dictionary on its
 * first call and returns it on every later call. Lis and Tem call Dic first, so either can be used
 * without any setup. Tem finds one entry by an exact key, while Lis collects every entry whose key
 * begins with the given parts.
 */
using UnityEngine;
using System.Collections.Generic;
using System; 
using System.Linq;
using System.Text;

public class AnimalChirstmasTemplate
{
	public string key;
	public string Prefab;
	public string Clothes;
	public string Glasses;
	public string Hat;
	public float StayTime;

	/// <summary>
	/// Keyed by each template's key field; Dic uses Add, which throws on a repeated key, so every
	/// key in the table must be unique.
	/// </summary>
	static protected Dictionary<string,AnimalChirstmasTemplate> msData = new Dictionary<string, AnimalChirstmasTemplate>();
	static protected bool msIsInit = false;
	/// <summary>
	/// Builds a prefix from the parts, each followed by a colon, and tests it against each stored
	/// key with a colon appended, so a part only matches a whole segment. Lis("Dog") gives the
	/// prefix "Dog:" and matches "Dog", while Lis("Do") gives "Do:", which "Dog:" does not start
	/// with. With no parts the prefix is empty and every template is returned.
	/// </summary>
	public static List<AnimalChirstmasTemplate> Lis(params object[] keys)
	{
		Dic ();
		string key = string.Empty;
		foreach( object k in keys )
		{
			key += k.ToString() + ":";
		}
		List<AnimalChirstmasTemplate> list = new List<AnimalChirstmasTemplate>();
		foreach( KeyValuePair<string,AnimalChirstmasTemplate> pair in msData )
		{
			if( (pair.Key.ToString() + ":").StartsWith( key ) )
			{
				list.Add(pair.Value);
			}
		}
		return list;
	}

	public static Dictionary<string,AnimalChirstmasTemplate> Dic()
	{
		if ( !msIsInit )
		{
			// Set before the entries are added, so later calls skip straight to the return.
			msIsInit = true;
			AnimalChirstmasTemplate template = new AnimalChirstmasTemplate();
			template.key = "Dog";
			template.Prefab = "Entity/Prefab/CH_Dog";
			template.Clothes = "CH_Clothes_01:CH_Clothes_02";
			template.Glasses = "1:2:3:4:5:6::::::";
			template.Hat = "2:3";
			template.StayTime = 35;
			msData.Add(template.key,template);
			template = new AnimalChirstmasTemplate();
			template.key = "Tuhao";
			template.Prefab = "Entity/Prefab/CH_Cat";
			template.Clothes = "CH_Clothes_03";
			template.Glasses = "";
			template.Hat = "8";
			template.StayTime = 35;
			msData.Add(template.key,template);
			template = new AnimalChirstmasTemplate();
			template.key = "Tortoise";
			template.Prefab = "Entity/Prefab/CH_Tortoise";
			template.Clothes = "CH_Clothes_01:CH_Clothes_02";
			template.Glasses = "";
			template.Hat = "2:3";
			template.StayTime = 35;
			msData.Add(template.key,template);
			template = new AnimalChirstmasTemplate();
			template.key = "Raccon";
			template.Prefab = "Entity/Prefab/CH_Raccon";
			template.Clothes = "CH_Clothes_01:CH_Clothes_02";
			template.Glasses = "1:2:3:4:5:6::::::";
			template.Hat = "2:3";
			template.StayTime = 35;
			msData.Add(template.key,template);
			template = new AnimalChirstmasTemplate();
			template.key = "Monkey";
			template.Prefab = "Entity/Prefab/CH_Monkey";
			template.Clothes = "CH_Clothes_01:CH_Clothes_02";
			template.Glasses = "1:2:3:4:5:6::::::";
			template.Hat = "2:3";
			template.StayTime = 35;
			msData.Add(template.key,template);
			template = new AnimalChirstmasTemplate();
			template.key = "Cat";
			template.Prefab = "Entity/Prefab/CH_Cat";
			template.Clothes = "CH_Clothes_01:CH_Clothes_02";
			template.Glasses = "1:2:3:4:5:6::::::";
			template.Hat = "2:3";
			template.StayTime = 35;
			msData.Add(template.key,template);
			template = new AnimalChirstmasTemplate();
			template.key = "Bunny";
			template.Prefab = "Entity/Prefab/CH_Bunny";
			template.Clothes = "CH_Clothes_01:CH_Clothes_02";
			template.Glasses = "1:2:3:4:5:6::::::";
			template.Hat = "2";
			template.StayTime = 35;
			msData.Add(template.key,template);
		}
		return msData;
	}

	/// <summary>
	/// Joins the parts with colons, looks that string up exactly, and returns null when it is
	/// absent. At least one part is needed, since keys[0] is read unconditionally.
	/// </summary>
	public static AnimalChirstmasTemplate Tem(params object[] keys)
	{
		Dic ();
		StringBuilder sb = new StringBuilder(keys[0].ToString());
		if( keys.Length > 1 )
		{
			for( int i=1;i<keys.Length;i++ )
			{
				sb.Append(":").Append(keys[i].ToString());
			}
		}
		AnimalChirstmasTemplate template;
		if( msData.TryGetValue(sb.ToString(),out template) )
		{
			return template;
		}
		return null;
	}
}
