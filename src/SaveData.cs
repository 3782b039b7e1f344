/*
 * Keeps a player's save as one XML document under a PlayerConfig root, where each setting is a
 * child element that usually holds its value in a "value" attribute. Each Save method finds or
 * creates its element through SaveElement, writes to it, and then calls Save. Save writes the
 * whole document to PlayerPrefs only when the instance is SaveManager.mySaveData, so other
 * instances, such as ones built from server JSON, stay in memory. Load methods use SelectElement
 * and return a default when the element is missing. SaveKey holds the element names, and
 * SaveManager holds the player's own save and the one currently in use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValsaNor;
using System.Linq;
using LitJson;
using UnityEngine;
using ArrayUtil = ValsaNor.ArrayUtil;

public class SaveData
{
	public const string PLAYERPREF_KEY = "PlayerConfig";
    const string ROOT_KEY = "PlayerConfig";
    const string ATTR_VALUE = "value";

	private const string ATTR_Head = "Head";
	private const string ATTR_Dress = "Dress";
	private const string ATTR_Shoe = "Shoe";
    private const string ATTR_HeadWear = "HeadWear";
	private const string ATTR_Top = "Top";
	private const string ATTR_Eye = "Eye";
	private const string ATTR_Mouse = "Mouse";
	private const string ATTR_Wing = "Wing";

    /// <summary>
    /// This stays null for an instance built by the parameterless constructor until GetRoot first
    /// runs, which defers reading PlayerPrefs until the first load or save.
    /// </summary>
    private XmlDocument xml;

	public SaveData()
	{
	}

	public SaveData(string xmlStr)
    {
		xml = new XmlDocument();
		// A null XmlResolver stops LoadXml from fetching external resources, such as DTDs, that
		// the loaded string refers to.
		xml.XmlResolver = null;
		// The result of Init is ignored here, so construction does not throw on a string that
		// cannot be parsed.
		Init(xmlStr);
	}

	/// <summary>
	/// Replaces the document with the parsed string and, for mySaveData, persists it at once. It
	/// returns false instead of throwing when parsing or saving fails.
	/// </summary>
	public bool Init(string xmlStr)
	{
		try
		{
			xml.LoadXml(xmlStr);
			Save();
		}
		catch(Exception)
		{
			return false;
		}

		return true;
	}

    private XmlElement SelectElement(string node)
    {
        XmlNode root = GetRoot();
        // Returns null both when the child is missing and when it is not an element, and callers
        // treat null as never saved.
        return root.SelectSingleNode(node) as XmlElement;
    }

    /// <summary>
    /// Find-or-create lookup used by the writers: a key's element is appended the first time it is
    /// saved and reused after that.
    /// </summary>
    private XmlElement SaveElement(string node)
    {
        XmlNode root = GetRoot();
        XmlElement element = root.SelectSingleNode(node) as XmlElement;
        if (element == null)
        {
            element = xml.CreateElement(node);
            root.AppendChild(element);
        }
        return element;
    }

    private void Save()
    {
        // This is a reference comparison, so only the player's own save is stored under
        // PLAYERPREF_KEY, and each call rewrites the fully serialized document.
        if (this == SaveManager.mySaveData)
        {
            PlayerPrefsManager.Set(PLAYERPREF_KEY, xml.OuterXml);
        }
    }

	public string GetSaveXml()
	{
		return xml.OuterXml;
	}

	private XmlNode GetRoot()
	{
		// Lazy creation for instances built without a string. A saved string in PlayerPrefs is
		// loaded here only for mySaveData.
		if(xml == null)
		{
			xml = new XmlDocument();

            if (this == SaveManager.mySaveData && PlayerPrefsManager.HasKey(PLAYERPREF_KEY))
			{
				string saveString = PlayerPrefsManager.GetString(PLAYERPREF_KEY);
				xml.LoadXml( saveString );
			}
		}

		XmlNode root = xml.SelectSingleNode(ROOT_KEY);

		// This branch also runs after NewVersion empties the document, so the root is rebuilt on
		// the next access.
		if(root == null)
		{
			root = xml.CreateElement(ROOT_KEY);
			xml.AppendChild(root);
		}

		return root;
	}

    public void SaveID(string value)
    {
        XmlElement element = SaveElement(SaveKey.ID);
        element.SetAttribute(ATTR_VALUE, value);
        Save();
    }

    /// <summary>
    /// An empty string stands for an ID that was never saved.
    /// </summary>
    public string LoadID()
    {
        XmlElement element = SelectElement(SaveKey.ID);

        if (element == null)
        {
            return string.Empty;
        }

        return element.GetAttribute(ATTR_VALUE);
    }

    public void SaveSerialNumber(long value)
    {
        XmlElement element = SaveElement(SaveKey.SerialNumber);
        element.SetAttribute(ATTR_VALUE, value.ToString());
        Save();
    }

    public long LoadSerialNumber()
    {
        XmlElement element = SelectElement(SaveKey.SerialNumber);

        if (element == null)
        {
            return 0;
        }

        return element.GetAttribute(ATTR_VALUE).ToLong();
    }

    public void SaveNick(string value)
    {
        XmlElement element = SaveElement(SaveKey.NickName);
        element.SetAttribute(ATTR_VALUE, value);
        Save();
    }

    public string LoadNick()
    {
        XmlElement element = SelectElement(SaveKey.NickName);

        if (element == null)
        {
            return string.Empty;
        }

        return element.GetAttribute(ATTR_VALUE);
    }

    public void SaveMobile(string value)
    {
        XmlElement element = SaveElement(SaveKey.Mobile);
        element.SetAttribute(ATTR_VALUE, value);
        Save();
    }

    public string LoadMobile()
    {
        XmlElement element = SelectElement(SaveKey.Mobile);

        if (element == null)
        {
            return string.Empty;
        }

        return element.GetAttribute(ATTR_VALUE);
    }

    public void SaveLanguage(SystemLanguage value)
    {
        XmlElement element = SaveElement(SaveKey.Language);
        element.SetAttribute(ATTR_VALUE, value.ToString());
        Save();
    }

    /// <summary>
    /// The stored name is matched against ConfigWord.languages. A missing element, or a name not in
    /// that list, falls back to Language.currentLanguage.
    /// </summary>
    public SystemLanguage LoadLanguage()
    {
        XmlElement element = SelectElement(SaveKey.Language);
        if (element != null)
        {
            string stringValue = element.GetAttribute(ATTR_VALUE);
            for (int i = 0; i < ConfigWord.languages.Length; i++)
            {
                var language = ConfigWord.languages[i];
                if (language.ToString().Equals(stringValue))
                {
                    return language;
                }
            }
        }
        return Language.currentLanguage;
    }

    public void SaveCurrentMinigameType(MinigameType minigameType)
    {
        XmlElement element = SaveElement(SaveKey.CurrentMinigameType);
        // Stored as the number from GetHashCode. LoadCurrentMinigameType casts the parsed int back
        // to MinigameType and defaults to FindMatch.
        element.SetAttribute(ATTR_VALUE, minigameType.GetHashCode().ToString());
        Save();
    }

    public MinigameType LoadCurrentMinigameType()
    {
        XmlElement element = SelectElement(SaveKey.CurrentMinigameType);
        if (element == null)
        {
            return MinigameType.FindMatch;
        }
        return (MinigameType) element.GetAttribute(ATTR_VALUE).ToInt();
    }

	public void SaveSignTime(DateTime dateTime)
	{
		XmlElement element = SaveElement(SaveKey.SignTime);
		// Written as "yyyy-MM-dd HH:mm:ss", which reads back the same in any culture.
		element.SetAttribute(ATTR_VALUE, dateTime.ToDateTimeString());
		Save();
	}

	public DateTime LoadSignTime()
	{
		XmlElement element = SelectElement(SaveKey.SignTime);
		if (element != null)
		{
			return element.GetAttribute(ATTR_VALUE).ToDateTime(DateTime.Now.AddYears(-1));
		}
        // A missing (or unreadable) sign time reads as a year ago, so the first sign-in is always
        // treated as overdue.
        return DateTime.Now.AddYears(-1);
	}

	public void SaveSignIndex(int index)
	{
		XmlElement element = SaveElement(SaveKey.SignIndex);
        element.SetAttribute(ATTR_VALUE, index.ToString());
		Save();
	}

	public int LoadSignIndex()
	{
		XmlElement element = SelectElement(SaveKey.SignIndex);

		if (element == null)
		{
			return 0;
		}

        return element.GetAttribute(ATTR_VALUE).ToInt();
	}

    /// <summary>
    /// Read-modify-write: with no saved round, 0 becomes 1.
    /// </summary>
    public void SignRoundAdd()
    {
        int round = LoadSignRound();
        SaveSignRound(round + 1);
    }

	public void SaveSignRound(int value)
	{
		XmlElement element = SaveElement(SaveKey.SignRound);
        element.SetAttribute(ATTR_VALUE, value.ToString());
		Save();
	}

	public int LoadSignRound()
	{
		XmlElement element = SelectElement(SaveKey.SignRound);

		if (element == null)
		{
			return 0;
		}

        return element.GetAttribute(ATTR_VALUE).ToInt();
	}

    public void SaveCoin(double value)
    {
        XmlElement element = SaveElement(SaveKey.COIN);
        element.SetAttribute(ATTR_VALUE, value.ToString());
        Save();
    }

    public double LoadCoin()
    {
        XmlElement element = SelectElement(SaveKey.COIN);

        if (element == null)
        {
            return 0;
        }

        return element.GetAttribute(ATTR_VALUE).ToDouble();
    }

	public void SaveDiamond(double value)
	{
		XmlElement element = SaveElement(SaveKey.DIAMOND);
        element.SetAttribute(ATTR_VALUE, value.ToString());
		Save();
	}

	public double LoadDiamond()
	{
		XmlElement element = SelectElement(SaveKey.DIAMOND);

		if (element == null)
		{
			return 0;
		}

        return element.GetAttribute(ATTR_VALUE).ToDouble();
	}

    /// <summary>
    /// Writes two parallel space-separated lists whose positions match, so {a:3, b:5} becomes
    /// FlowerList "a b" and FlowerAmtList "3 5".
    /// </summary>
    public void SaveFlowerList(DictList<string, int> flowerDictList)
    {
        XmlElement flowerListElement = SaveElement(SaveKey.FLOWER_LIST);
        XmlElement flowerAmtListElement = SaveElement(SaveKey.FLOWER_NUMBER);

        List<string> list = new List<string>();
        List<int> amtList = new List<int>();

        for(int i = 0; i < flowerDictList.Count; i ++)
        {
            list.Add(flowerDictList.GetKeyByIndex(i));
            amtList.Add(flowerDictList.GetValueByIndex(i));
        }

        flowerListElement.SetAttribute(ATTR_VALUE, StringUtil.Join(list, " "));
        flowerAmtListElement.SetAttribute(ATTR_VALUE, StringUtil.Join(amtList, " "));

		Save();
    }

    /// <summary>
    /// The target is cleared first, so a missing id list or amount list leaves it empty. Ids and
    /// amounts are paired by position.
    /// </summary>
    public void LoadFlowerList(DictList<string, int> flowerDictList)
    {
        flowerDictList.Clear();

        XmlElement flowerListElement = SelectElement(SaveKey.FLOWER_LIST);
        XmlElement flowerAmtListElement = SelectElement(SaveKey.FLOWER_NUMBER);

        if (flowerListElement == null)
        {
            return;
        }

        if (flowerAmtListElement == null)
        {
            return;
        }

        string values = flowerListElement.GetAttribute(ATTR_VALUE);
        string[] ids = StringUtil.Split(values, ' ');

        string amtstrs = flowerAmtListElement.GetAttribute(ATTR_VALUE);
        string[] amts = StringUtil.Split(amtstrs, ' ');

        for (int i = 0; i < ids.Length; i++)
        {
            flowerDictList.Add(ids[i], StringUtil.ToInt(amts[i]));
        }
    }

    /// <summary>
    /// Returns the first entry of flowers that is not in the saved FlowerList. An empty array gives
    /// an empty string, no saved list gives flowers[0], and the result is null when every entry is
    /// owned. With "a b" saved, {a, c} gives c.
    /// </summary>
    public string LoadFirstNotOwnFlower(string[] flowers)
    {
        if (flowers.Length == 0)
        {
            return string.Empty;
        }

        XmlElement flowerListElement = SelectElement(SaveKey.FLOWER_LIST);
        if (flowerListElement == null)
        {
            return flowers[0];
        }
        string values = flowerListElement.GetAttribute(ATTR_VALUE);
        string[] ids = StringUtil.Split(values, ' ');
        for (int i = 0; i < flowers.Length; i++)
        {
            var flower = flowers[i];
            bool isOwned = false;
            for (int j = 0; j < ids.Length; j++)
            {
                if (flower.Equals(ids[j])) isOwned = true;
            }

            if (isOwned) continue;

            return flower;
        }

        return null;
    }

	/// <summary>
	/// Each entry is written as "value,key" and the entries are joined by spaces, so id "rose" at
	/// key 14 becomes "rose,14".
	/// </summary>
	public void SavePlantList(DictList<int, string> dictList)
	{
		XmlElement element = SaveElement(SaveKey.PLANT_LIST);

		List<string> list = new List<string>();

        for (int i = 0; i < dictList.Count; i++)
        {
            list.Add(dictList.GetValueByIndex(i) + "," + dictList.GetKeyByIndex(i));
        }

		element.SetAttribute(ATTR_VALUE, StringUtil.Join(list, " "));

		Save();
	}

	/// <summary>
	/// Appends to the given lists without clearing them. The stored key is split by
	/// GardenPageParam.slot into a slot and a page: if that value were 6, key 14 would give slot 2
	/// on page 2.
	/// </summary>
	public void LoadPlantList(List<string> flowerIds, List<int> slotIndices, List<int> pageIndices)
	{
		XmlElement element = SelectElement(SaveKey.PLANT_LIST);

		if (element == null)
		{
			return;
		}

		string values = element.GetAttribute(ATTR_VALUE);
		string[] ids = StringUtil.Split(values, ' ');
		for (int i = 0; i < ids.Length; i++)
		{
			// Each entry is "id,key", as SavePlantList writes it.
			string[] splits = ids[i].Split(',');
			flowerIds.Add(splits[0]);
			int index = int.Parse(splits[1]);
			slotIndices.Add(index % GardenPageParam.slot);
			pageIndices.Add(index / GardenPageParam.slot);
		}
	}

    /// <summary>
    /// Clears the map, then rebuilds what SavePlantList wrote, using the number after the comma as
    /// the key again.
    /// </summary>
    public void LoadPlantList(DictList<int, string> dictList)
    {
        dictList.Clear();

        XmlElement element = SelectElement(SaveKey.PLANT_LIST);

        if (element == null)
        {
            return;
        }

        string values = element.GetAttribute(ATTR_VALUE);
        string[] ids = StringUtil.Split(values, ' ');
        for (int i = 0; i < ids.Length; i++)
        {
            string[] splits = ids[i].Split(',');
            dictList.Add(splits[1].ToInt(), splits[0]);
        }
    }

	/// <summary>
	/// PLAYER_NICKNAME and PLAYER_ID have the same names as NickName and SerialNumber, so this
	/// writes the elements that SaveNick and SaveSerialNumber also use.
	/// </summary>
	public void SavePlayerData(PlayerData playerData)
	{
        XmlElement nameElement = SaveElement(SaveKey.PLAYER_NICKNAME);
        nameElement.SetAttribute(ATTR_VALUE, playerData.nickname);

        XmlElement userIdElement = SaveElement(SaveKey.PLAYER_ID);
        userIdElement.SetAttribute(ATTR_VALUE, playerData.id);

	    Save();
	}

	/// <summary>
	/// Missing elements give empty strings, so the result is a filled PlayerData rather than null.
	/// </summary>
	public PlayerData LoadPlayerData()
	{
		PlayerData playerData = new PlayerData();

	    XmlElement userIdElement = SelectElement(SaveKey.PLAYER_ID);
	    XmlElement nameElement = SelectElement(SaveKey.PLAYER_NICKNAME);

	    if (userIdElement == null)
	    {
            playerData.id = string.Empty;
	    }
		else
		{
            playerData.id = SelectElement(SaveKey.PLAYER_ID).GetAttribute(ATTR_VALUE);
		}

	    if (nameElement == null)
	    {
            playerData.nickname = string.Empty;
	    }
	    else
	    {
            playerData.nickname = SelectElement(SaveKey.PLAYER_NICKNAME).GetAttribute(ATTR_VALUE);
	    }

		return playerData;
	}

	/// <summary>
	/// All avatar parts are attributes of one DressData element, not separate "value" attributes.
	/// </summary>
	public void SaveAvatarData(AvatarData avatarData)
	{
		XmlElement element = SaveElement(SaveKey.DRESS_AVATAR);

		element.SetAttribute(ATTR_Head, avatarData.head);
		element.SetAttribute(ATTR_Dress, avatarData.skirt);
		element.SetAttribute(ATTR_Shoe, avatarData.shoe);
        element.SetAttribute(ATTR_HeadWear, avatarData.headwear);
		element.SetAttribute(ATTR_Top, avatarData.coat);
		element.SetAttribute(ATTR_Eye, avatarData.eyes);
		element.SetAttribute(ATTR_Mouse, avatarData.mouth);
		element.SetAttribute(ATTR_Wing, avatarData.wing);
		Save();
	}

	/// <summary>
	/// Returns null when no avatar was saved, so callers supply their own default.
	/// </summary>
	public AvatarData LoadAvatarData()
	{
		XmlElement element = SelectElement(SaveKey.DRESS_AVATAR);

		if (element != null)
		{
			return new AvatarData()
			{
                headwear = element.GetAttribute(ATTR_HeadWear),
				eyes = element.GetAttribute(ATTR_Eye),
				mouth = element.GetAttribute(ATTR_Mouse),
				head = element.GetAttribute(ATTR_Head),
				coat = element.GetAttribute(ATTR_Top),
				skirt = element.GetAttribute(ATTR_Dress),
				shoe = element.GetAttribute(ATTR_Shoe),
				wing = element.GetAttribute(ATTR_Wing)
			};
		}
		return null;
	}

    public void SavePossessedDresses(List<string> possessedDresses)
    {
        XmlElement element = SaveElement(SaveKey.DRESS_POSSESSED);

        element.SetAttribute(ATTR_VALUE, StringUtil.Join(possessedDresses, " "));

        Save();
    }

    public List<string> LoadPossessedDresses()
    {
        XmlElement element = SelectElement(SaveKey.DRESS_POSSESSED);

        if (element == null)
        {
            return new List<string>();
        }

        // Splits the stored space-separated dress ids back into a list. The list is empty when
        // nothing was saved.
        return StringUtil.Split(element.GetAttribute(ATTR_VALUE), ' ').ToList();
    }

    /// <summary>
    /// Each key becomes its own attribute on the single AchieveData element. LoadAchieveData
    /// returns that element, or null before the first save, and callers read its attributes
    /// themselves.
    /// </summary>
    public void SaveAchieveData(string key, string value)
    {
        var element = SaveElement(SaveKey.ACHIEVE_DATA);
        element.SetAttribute(key, value);
        Save();
    }

    public XmlElement LoadAchieveData()
    {
        return SelectElement(SaveKey.ACHIEVE_DATA);
    }

    /// <summary>
    /// Creates the list element if needed and appends value only when it is absent, saving only in
    /// that case. Returns true when the value was added and false for a duplicate.
    /// </summary>
    public bool SaveAchieveGot(string value)
    {
        XmlElement achieveListElement = SaveElement(SaveKey.ACHIEVE_LIST);
        string[] ids = StringUtil.Split(achieveListElement.GetAttribute(ATTR_VALUE), ' ');
        List<string> achieveList = new List<string>(ids);
        if (!achieveList.Contains(value))
        {
            achieveList.Add(value);
            achieveListElement.SetAttribute(ATTR_VALUE, StringUtil.Join(achieveList, " "));
            Save();
            return true;
        }
        return false;
    }

    public List<string> LoadAchieveGot()
    {
        XmlElement achieveListElement = SelectElement(SaveKey.ACHIEVE_LIST);

        if (achieveListElement == null)
        {
            return new List<string>();
        }
        string[] ids = StringUtil.Split(achieveListElement.GetAttribute(ATTR_VALUE), ' ');
        return new List<string>(ids);
    }

	/// <summary>
	/// RemoveAll drops the earlier Skill children and attributes, so after this call the element
	/// holds exactly the given list. UseTime uses the same date helper as the other stored times.
	/// </summary>
	public void SaveSkillList(List<ControlSaveData> list)
	{
		XmlElement element = SaveElement(SaveKey.SKILL_LIST);
		element.RemoveAll();

		for (int i = 0; i < list.Count; i++)
		{
			ControlSaveData controlSaveData = list[i];
			XmlElement child = xml.CreateElement(SaveKey.SKILL);
			child.SetAttribute("ID", controlSaveData.id);
            child.SetAttribute("SkillType", controlSaveData.skillType.ToString());
			child.SetAttribute("ItemStatus", controlSaveData.status.ToString());
			child.SetAttribute("BarStatus", controlSaveData.barStatus.ToString());
			child.SetAttribute("Level", controlSaveData.level.ToString());
			child.SetAttribute("UseTime", controlSaveData.useTime.ToDateTimeString());

			element.AppendChild(child);
		}

		Save();
	}

	/// <summary>
	/// Returns null when no skill list was ever saved, and otherwise the Skill children, which
	/// callers read by attribute.
	/// </summary>
	public XmlNodeList LoadSkillList()
	{
		XmlElement element = SelectElement(SaveKey.SKILL_LIST);

		if (element != null)
		{
			return element.SelectNodes(SaveKey.SKILL);
		}

		return null;
	}

	public void SaveQuitTime(DateTime dateTime)
	{
		XmlElement element = SaveElement(SaveKey.QUIT_TIME);
		element.SetAttribute(ATTR_VALUE, dateTime.ToDateTimeString());
		Save();
	}

	/// <summary>
	/// When no time is stored, the first call records now and returns it, so loading changes a
	/// fresh save.
	/// </summary>
	public DateTime LoadQuitTime()
	{
		XmlElement element = SelectElement(SaveKey.QUIT_TIME);
		if (element == null)
		{
			SaveQuitTime(DateTime.Now);
			return DateTime.Now;
		}
		return element.GetAttribute(ATTR_VALUE).ToDateTime(DateTime.Now);
	}
	
    public void SaveAdsPlayTime()
    {
        XmlElement element = SaveElement(SaveKey.ADPlayTime);
        element.SetAttribute(ATTR_VALUE, DateTime.Now.ToDateTimeString());
        Save();
    }

    /// <summary>
    /// With no stored time the result is one day ago, while unreadable text falls back to now.
    /// </summary>
    public DateTime LoadAdsPlayTime()
    {
        XmlElement element = SelectElement(SaveKey.ADPlayTime);
        if (element == null)
        {
            return DateTime.Now.AddDays(-1);
        }
        return element.GetAttribute(ATTR_VALUE).ToDateTime(DateTime.Now);
    }

    /// <summary>
    /// The key is used directly as the element name, one element per tutorial, using the tutorial
    /// keys in SaveKey.
    /// </summary>
    public void SaveTutorial(string key, int value)
	{
		XmlElement element = SaveElement(key);
		element.SetAttribute(ATTR_VALUE, value.ToString());
		Save();
	}

	/// <summary>
	/// -1 marks a tutorial that was never saved, so it stays distinct from a saved step 0.
	/// </summary>
	public int LoadTutorial(string key)
	{
		XmlElement element = SelectElement(key);
		if (element == null)
		{
			return -1;
		}

		return element.GetAttribute(ATTR_VALUE).ToInt();
	}

    /// <summary>
    /// Clears every PlayerPrefs entry and the whole document but keeps ID and SerialNumber and
    /// raises Version by one, so 2 becomes 3. The three values are read before the wipe because
    /// nothing is left after it.
    /// </summary>
    public void NewVersion()
    {
        string id = LoadID();
        long serialNumber = LoadSerialNumber();
        int version = LoadVersion();
        version++;
        
        PlayerPrefsManager.DeleteAll();
        xml.RemoveAll();
        
        // RemoveAll also removed the root, so SaveElement goes through GetRoot, which recreates
        // it. This write is not saved on its own; the Save calls in SaveID and SaveSerialNumber
        // persist it with the kept values.
        var element = SaveElement(SaveKey.Version);
        element.SetAttribute(ATTR_VALUE, version.ToString());
        
        SaveID(id);
        SaveSerialNumber(serialNumber);
    }

	public int LoadVersion()
	{
		XmlElement element = SelectElement(SaveKey.Version);

		if (element == null)
		{
			return 0;
		}

        return element.GetAttribute(ATTR_VALUE).ToInt();
	}

	public void SaveVersion(int version)
	{
		XmlElement element = SaveElement(SaveKey.Version);
		element.SetAttribute(ATTR_VALUE, version.ToString());
		Save();
	}
}

/// <summary>
/// Element names used in the save XML. The tutorial keys are passed straight to SaveTutorial and
/// LoadTutorial.
/// </summary>
public class SaveKey : MonoBehaviour
{
    //Config
    public const string ID = "ID";
	public const string SerialNumber = "SerialNumber";
    public const string NickName = "NickName";
    public const string Version = "Version";
    public const string Mobile = "Mobile";
    public const string QUIT_TIME = "QuitTime";
    public const string COIN = "Coin";
    public const string DIAMOND = "Diamond";
    public const string Language = "Language";
    public const string CurrentMinigameType = "CurrentMinigameType";

	//SignIn
	public const string SignTime = "SignTime";
	public const string SignIndex = "SignIndex";
	public const string SignRound = "SignRound";
	//Bag
	public const string FLOWER_LIST = "FlowerList";     //小红花列表
	public const string FLOWER_NUMBER = "FlowerAmtList";    //小红花数量列表

	public const string SKILL_LIST = "SkillList";       //技能列表
	public const string SKILL = "Skill";                //每个技能
	
	public const string ACHIEVE_LIST = "AchieveList"; //成就列表
    public const string ACHIEVE_DATA = "AchieveData"; //成就数据

	public const string PLANT_LIST = "PlantList";   //种过的花

    public const string DRESS_AVATAR = "DressData";  //当前形象部件
    public const string DRESS_POSSESSED = "DressList";   //已经拥有的时装

	public const string PLAYER_NICKNAME = "NickName";   //角色昵称
	public const string PLAYER_ID = "SerialNumber";      //角色 Id
	public const string CHEST_OPENED = "Received";//宝箱已打开

	public const string TutorialIndexA = "TutorialIndexA";
	public const string TutorialIndexC = "TutorialIndexC";
	public const string TutorialIndexD = "TutorialIndexD";
	public const string FashionShowTutorialIndex = "FashionShowTutorialIndex";
	public const string TutorialIndexPlazaRoom = "TutorialIndexPlazaRoom";
	public const string ChangeMouseTutorial = "ChangeMouseTutorial";
	public const string TutorialIndexB = "TutorialIndexB";
	public const string TutorialIndexE = "TutorialIndexE";
    public const string FindMissingMinigameTutorialIndex = "FindMissingMinigameTutorialIndex";

    public const string ADPlayTime = "ADPlayTime";
}

/// <summary>
/// Holds two save references: the local player's persisted save and an optional other save in use.
/// </summary>
public class SaveManager
{
    #region 获取数据

    /// <summary>
    /// When unset, currentSaveData returns mySaveData, and assigning null goes back to the player's
    /// own save.
    /// </summary>
    private static SaveData _currentSaveData = null;
    public static SaveData currentSaveData
    {
        get
        {
            return _currentSaveData == null ? mySaveData : _currentSaveData;
        }
        set 
        {
            _currentSaveData = value;
        }
    }

    #endregion

    #region 通讯

    public delegate void RandomCallback(SaveData saveData, int praise, long userId);

    /// <summary>
    /// On success, the response's "l" string becomes a SaveData that is never persisted because it
    /// is not mySaveData, "p" gives the praise and "i" the user id. On failure the callback gets
    /// null, 0 and 0.
    /// </summary>
    public static void RequestRandom(RandomCallback callback)
    {
        UserRequest.GetRandom().ResultEvent.AddListener((success, json) =>{
            if (success)
            {
                SaveData saveData = new SaveData(json.ToString("l"));
                int praise = json.ToInt("p");
                long userId = json.ToLong("i");
                callback(saveData, praise, userId);
            }
            else
            {
                callback(null, 0, 0);
            }
        });
    }

    #endregion

    #region 我的存档

    /// <summary>
    /// Built with the parameterless constructor, so its document is read from PlayerPrefs on first
    /// use.
    /// </summary>
    public static SaveData mySaveData = new SaveData();

    #endregion
}
