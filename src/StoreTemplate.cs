/*
 * Holds the store catalog as in-code records keyed by colon-joined strings such as PR_Bosk:1001.
 * Dic fills a shared static dictionary on its first call and returns it. Lis and Tem call Dic
 * first, so any of the three may be called first. Lis returns every record whose key begins with
 * the given segments; Tem returns the one record whose key equals the joined segments, or null. In
 * this data, records paid in TorvilorGold name an UnlockDecortion, and IAP records carry an IapId.
 */
using System.Collections.Generic;
using System.Text;

public class StoreTemplate
{
	/// <summary>
	///  key
	/// </summary>
	public string key;
	/// <summary>
	///  付费类型
	/// </summary>
	public string PaymentTypes;
	/// <summary>
	///  Torvilor 金币
	/// </summary>
	public int TorvilorGold;
	/// <summary>
	///  是否圣诞道具
	/// </summary>
	public bool IsChristmas;
	/// <summary>
	///  看视频
	/// </summary>
	public bool RewardVideo;
	/// <summary>
	///  Background
	/// </summary>
	public string Background;
	/// <summary>
	///  Icon
	/// </summary>
	public string Icon;
	/// <summary>
	///  名称
	/// </summary>
	public string Name;
	/// <summary>
	///  描述
	/// </summary>
	public string Description;
	/// <summary>
	///  解锁道具
	/// </summary>
	public string UnlockDecortion;
	/// <summary>
	///  苹果内购ID
	/// </summary>
	public string IapId;
	/// <summary>
	/// Shared by every caller and never cleared, so changing the returned dictionary or its records
	/// changes all later lookups.
	/// </summary>
	protected static Dictionary<string, StoreTemplate> msData = new Dictionary<string, StoreTemplate>();
	/// <summary>
	/// Set before filling, so any later Dic call returns the filled dictionary without adding
	/// again.
	/// </summary>
	protected static bool msIsInit = false;
	/// <summary>
	///  获取配置列表，没有动态参数则传入0个，如果有则按顺序传入。
	/// </summary>
	public static List<StoreTemplate> Lis(params object[] keys)
	{
		// Each key gets a trailing colon, and each stored key is tested with a colon appended, so
		// segments match whole. ("PR_Lamp") gives "PR_Lamp:" and returns the four lamps.
		// ("PR_Lamp", 100) gives "PR_Lamp:100:", which "PR_Lamp:1003:" does not start with. No
		// keys gives an empty prefix and returns every record. Each key must be non-null because
		// ToString is called on it.
		Dic();
		string keyStr = string.Empty;
		foreach (var item in keys)
		{
			keyStr += item.ToString() + ":";
		}
		
		// A new list is built on each call, but the records in it are the shared instances.
		List<StoreTemplate> list = new List<StoreTemplate>();
		foreach (KeyValuePair<string, StoreTemplate> item in msData)
		{
			if ((item.Key + ":").StartsWith(keyStr))
			{
				list.Add(item.Value);
			}
		}
		return list;
	}
	/// <summary>
	///  获取配置映射对象，先预编译好相关数据
	/// </summary>
	public static Dictionary<string, StoreTemplate> Dic()
	{
		// Runs once; later calls go straight to the return. Dictionary.Add throws on a repeated
		// key, so every key below must be unique.
		if (!msIsInit)
		{
			msIsInit = true;
			// One local is reused, but each record is a fresh instance stored under its own key.
			StoreTemplate temp;
			temp = new StoreTemplate();
			// Bosk records all use storeBoard006. IsChristmas marks this one and PR_Fountain:1001
			// as the only seasonal records, and both share the same Name.
			temp.key = "PR_Bosk:1001";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 1200;
			temp.IsChristmas = true;
			temp.RewardVideo = false;
			temp.Background = "storeBoard006";
			temp.Icon = "storeDec005";
			temp.Name = "Only for Christmas";
			temp.Description = "Santa & Reindeer";
			temp.UnlockDecortion = "Bosk_05_C";
			// Records paid in gold leave IapId empty.
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Bosk:1002";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 60;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard006";
			temp.Icon = "storeDec001";
			temp.Name = "Tree";
			temp.Description = "Heart-shaped Tree";
			temp.UnlockDecortion = "Bosk_01";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Bosk:1003";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 300;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard006";
			temp.Icon = "storeDec002";
			temp.Name = "Tree";
			temp.Description = "Drink-shaped Tree";
			temp.UnlockDecortion = "Bosk_02";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Bosk:1004";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 800;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard006";
			temp.Icon = "storeDec003";
			temp.Name = "Tree";
			temp.Description = "Cupcake-shaped Tree";
			temp.UnlockDecortion = "Bosk_03";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Bosk:1005";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 2000;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard006";
			temp.Icon = "storeDec004";
			temp.Name = "Tree";
			temp.Description = "Bunny-shaped Tree";
			temp.UnlockDecortion = "Bosk_04";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			// Fountain records use storeBoard007, with ids 1001 to 1005 like the Bosk group.
			temp.key = "PR_Fountain:1001";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 1500;
			temp.IsChristmas = true;
			temp.RewardVideo = false;
			temp.Background = "storeBoard007";
			temp.Icon = "storeDec010";
			temp.Name = "Only for Christmas";
			temp.Description = "Christmas";
			temp.UnlockDecortion = "Fountain_05_C";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Fountain:1002";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 200;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard007";
			temp.Icon = "storeDec006";
			temp.Name = "Fountain";
			temp.Description = "Fountain";
			temp.UnlockDecortion = "Fountain_01";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Fountain:1003";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 500;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard007";
			temp.Icon = "storeDec007";
			temp.Name = "Fountain";
			temp.Description = "Bird Fountain";
			temp.UnlockDecortion = "Fountain_02";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Fountain:1004";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 1200;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard007";
			temp.Icon = "storeDec008";
			temp.Name = "Fountain";
			temp.Description = "Candy Fountain";
			temp.UnlockDecortion = "Fountain_03";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Fountain:1005";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 2500;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard007";
			temp.Icon = "storeDec009";
			temp.Name = "Fountain";
			temp.Description = "Cake Fountain";
			temp.UnlockDecortion = "Fountain_04";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			// Lamp ids start at 1003, so Tem("PR_Lamp", 1001) returns null, while Lis("PR_Lamp")
			// still finds all four.
			temp.key = "PR_Lamp:1003";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 300;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard008";
			temp.Icon = "storeDec011";
			temp.Name = "Street Lamp";
			temp.Description = "Street Lamp";
			temp.UnlockDecortion = "Lamp_01";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Lamp:1004";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 1200;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard008";
			temp.Icon = "storeDec012";
			temp.Name = "Street Lamp";
			temp.Description = "Cake Lamp";
			temp.UnlockDecortion = "Lamp_02";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Lamp:1005";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 2500;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard008";
			temp.Icon = "storeDec013";
			temp.Name = "Street Lamp";
			temp.Description = "Pumpkin Lamp";
			temp.UnlockDecortion = "Lamp_03";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Lamp:1006";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 3500;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard008";
			temp.Icon = "storeDec014";
			temp.Name = "Street Lamp";
			temp.Description = "Candy Lamp";
			temp.UnlockDecortion = "Lamp_04";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			// Rail records use storeBoard009, and their gold prices rise with id, from 400 to
			// 4500.
			temp.key = "PR_Rail:1001";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 400;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard009";
			temp.Icon = "storeDec015";
			temp.Name = "Railing";
			temp.Description = "Milky Railing";
			temp.UnlockDecortion = "Rail_01";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Rail:1002";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 1500;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard009";
			temp.Icon = "storeDec016";
			temp.Name = "Railing";
			temp.Description = "Lollipop Railing";
			temp.UnlockDecortion = "Rail_02";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Rail:1003";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 3500;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard009";
			temp.Icon = "storeDec017";
			temp.Name = "Railing";
			temp.Description = "Heart Railing";
			temp.UnlockDecortion = "Rail_03";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "PR_Rail:1004";
			temp.PaymentTypes = "TorvilorGold";
			temp.TorvilorGold = 4500;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = "storeBoard009";
			temp.Icon = "storeDec018";
			temp.Name = "Railing";
			temp.Description = "Chess Railing";
			temp.UnlockDecortion = "Rail_04";
			temp.IapId = string.Empty;
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			// House records are paid by IAP but also carry a TorvilorGold amount and RewardVideo
			// true, which no decoration record has; UnlockDecortion stays empty.
			temp.key = "House:P007";
			temp.PaymentTypes = "IAP";
			temp.TorvilorGold = 3500;
			temp.IsChristmas = false;
			temp.RewardVideo = true;
			temp.Background = "storeBoard006";
			temp.Icon = "storeHose001";
			temp.Name = "BBQ";
			temp.Description = "1 customer served  2 coins earned";
			temp.UnlockDecortion = string.Empty;
			temp.IapId = "20141027unlockbbq";
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "House:P005";
			temp.PaymentTypes = "IAP";
			temp.TorvilorGold = 6500;
			temp.IsChristmas = false;
			temp.RewardVideo = true;
			temp.Background = "storeBoard006";
			temp.Icon = "storeHose003";
			temp.Name = "Fried Chicken";
			temp.Description = "1 customer served  3 coins earned";
			temp.UnlockDecortion = string.Empty;
			temp.IapId = "20141027unlockfriedchicken";
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "House:P004";
			temp.PaymentTypes = "IAP";
			temp.TorvilorGold = 10000;
			temp.IsChristmas = false;
			temp.RewardVideo = true;
			temp.Background = "storeBoard006";
			temp.Icon = "storeHose002";
			temp.Name = "Popcorn Shop";
			temp.Description = "1 customer served  3 coins earned";
			temp.UnlockDecortion = string.Empty;
			temp.IapId = "20141027unlockpopcornshop";
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "House:P006";
			temp.PaymentTypes = "IAP";
			temp.TorvilorGold = 16000;
			temp.IsChristmas = false;
			temp.RewardVideo = true;
			temp.Background = "storeBoard006";
			temp.Icon = "storeHose004";
			temp.Name = "Ice Cream Shop";
			temp.Description = "1 customer served  5 coins earned";
			temp.UnlockDecortion = string.Empty;
			temp.IapId = "20141027unlockicecreamshop";
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "House:P008";
			temp.PaymentTypes = "IAP";
			temp.TorvilorGold = 19000;
			temp.IsChristmas = false;
			temp.RewardVideo = true;
			temp.Background = "storeBoard006";
			temp.Icon = "storeHose005";
			temp.Name = "Chocolate Shop";
			temp.Description = "1 customer served  5 coins earned";
			temp.UnlockDecortion = string.Empty;
			temp.IapId = "20141027unlockchocolateshop";
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			// Else records have a TorvilorGold of 0 and no background or icon; Lis("Else") returns
			// exactly these two.
			temp.key = "Else:RemoveAds";
			temp.PaymentTypes = "IAP";
			temp.TorvilorGold = 0;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = string.Empty;
			temp.Icon = string.Empty;
			temp.Name = "name?.xxx";
			temp.Description = "Description";
			temp.UnlockDecortion = string.Empty;
			temp.IapId = "20141027removeads";
			msData.Add(temp.key, temp);
			temp = new StoreTemplate();
			temp.key = "Else:UnlockAll";
			temp.PaymentTypes = "IAP";
			temp.TorvilorGold = 0;
			temp.IsChristmas = false;
			temp.RewardVideo = false;
			temp.Background = string.Empty;
			temp.Icon = string.Empty;
			temp.Name = "Get all Shops & No ads";
			temp.Description = "Description";
			temp.UnlockDecortion = string.Empty;
			temp.IapId = "20141027unlockeverything";
			msData.Add(temp.key, temp);
		}
		// Returns the shared dictionary itself, not a copy.
		return msData;
	}
	/// <summary>
	///  根据ID获取配置，如果有几个静态参数，动态参数写几个
	///  keys[0].id,keys[1].id  (以此类推）
	/// 获取预编译配置
	/// </summary>
	/// <returns>
	///   返回 StoreTemplate 对象
	/// </returns>
	public static StoreTemplate Tem(params object[] keys)
	{
		// keys must hold at least one element because keys[0] is read first. The segments are
		// joined by colons with no trailing one, so Tem("House", "P005") builds "House:P005".
		Dic();
        StringBuilder keyStr = new StringBuilder(keys[0].ToString());
        if(keys.Length>1){
        for (int i = 1; i < keys.Length; i++)
        {
            keyStr.Append(":").Append(keys[i].ToString());
        }
        }
		StoreTemplate temp;
		// A missing key returns null rather than throwing, so callers must check the result.
		if (msData.TryGetValue(keyStr.ToString(), out temp))
		{
			return temp;
		}
		return null;
	}
}
