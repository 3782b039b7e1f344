/*
 * Loads dress records from XML config and indexes them three ways: by dress type for listing, by
 * armature name for rendering, and by preset number for building default avatars. Each record
 * passes through AddData as it is loaded, after InitByXML has cleared the indexes and read the
 * owned dress ids from save data. The owned id list is shared state that UnlockDress appends to
 * and saves, and that AvatarData reads when listing parts still to be bought. GetLottery picks a
 * random dress whose numeric id falls in configured ranges.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;
using ValsaNor;

public class DressData : ConfigData
{
    public enum DressType
    {
        None,
        Hair,
        Coat,
        Skirt,
        Headwear,
        Wings,
        Shoes,
        Eyes,
        Mouth,
    }

    public enum BodyPart
    {
        None,
        Head,
        Skirt,
        Shoe,
        Headwear,
        Coat,
        Wings,
        SleeveLeft,
        SleeveRight,
        ShoulderLeft,
        ShoulderRight,
        Eyes,
        Mouth,
    }

    public override void Init(XmlElement xml)
    {
        base.Init(xml);
        dressType = GetEnum<DressType>(xml, "type");
        index = GetInt(xml, "index");
        bodyPart = GetEnum<BodyPart>(xml, "bodypart");
        level = GetInt(xml, "level");
        price = new Price(GetEnum<Price.PriceType>(xml, "buy_currency"), GetDouble(xml, "buy_amt"));
        advancePrice = new Price(GetEnum<Price.PriceType>(xml, "buy_advance_currency"), GetDouble(xml, "buy_advance_amt"));
        armatureName = GetString(xml, "armatureName");
        // spriteName and extraArmatureName are comma lists, while default uses '|'; extraBodyParts
        // and extraSprites are paired by position.
        sprites = GetSplit(xml, "spriteName", ',');
        extraBodyParts = GetSplitEnum<BodyPart>(xml, "extraBodypart", ',');
        extraSprites = GetSplit(xml, "extraArmatureName", ',');
        ignore = GetInt(xml, "ignore") > 0;
        extraDesc = GetString(xml, "desc");
        dressBoxScale = GetFloat(xml, "dress_box_scale");
        dressBoxOffsetX = GetFloat(xml, "dress_box_offsetX");
        dressBoxOffsetY = GetFloat(xml, "dress_box_offsetY");
        // Each number names a preset avatar this dress belongs to; for example "0|2" puts it in
        // presets 0 and 2.
        defaultIndexs = GetSplitInt(xml, "default", '|');
    }

    public DressType dressType { get; private set; }
    public int index { get; private set; }
    public BodyPart bodyPart { get; private set; }
    public int level { get; private set; }
    public Price price { get; private set; }
    public Price advancePrice { get; private set; }
    public string armatureName { get; private set; }
    public string[] sprites { get; private set; }
    public BodyPart[] extraBodyParts { get; private set; }
    public string[] extraSprites { get; private set; }
    public bool ignore { get; private set; }
    public string extraDesc { get; private set; }
    public float dressBoxScale { get; private set; }
    public float dressBoxOffsetX { get; private set; }
    public float dressBoxOffsetY { get; private set; }
    public int[] defaultIndexs { get; private set; }
}

public class DressManager : ValsaNor.ConfigManager
{
    DictList<DressData.DressType, List<DressData>> dictListByDressType = new DictList<DressData.DressType, List<DressData>>();
    DictList<string, DressData> dictListByArmature = new DictList<string, DressData>();
    DictList<int, AvatarData> defaultAvatarDataDictList = new DictList<int, AvatarData>();

    public List<string> possessedDressIds;

    public override void InitByXML<T>(XmlDocument xml)
    {
        // Clearing first keeps a reload from appending to entries left by the previous load.
        dictListByDressType.Clear();
        dictListByArmature.Clear();
        defaultAvatarDataDictList.Clear();

        possessedDressIds = SaveManager.mySaveData.LoadPossessedDresses();
        base.InitByXML<T>(xml);
    }

    protected override void AddData(ConfigData data)
    {
        base.AddData(data);
        var subData = data as DressData;
        if (subData != null)
        {
            // The list for a type is created even when the dress is ignored, so GetDressList still
            // finds a list for that type, possibly empty.
            var dressList = dictListByDressType.GetValueByKey(subData.dressType);
            if (dressList == null)
            {
                dressList = new List<DressData>();
                dictListByDressType.Add(subData.dressType, dressList);
            }
            if (subData.ignore == false)
            {
                dressList.Add(subData);
            }
            // Ignored dresses are still indexed by armature name and still join their presets, so
            // they can be rendered and worn; only listing by type leaves them out.
            dictListByArmature.Add(subData.armatureName, subData);
            if (subData.defaultIndexs.Length > 0)
            {
                for (int i = 0; i < subData.defaultIndexs.Length; i++)
                {
                    var index = subData.defaultIndexs[i];
                    var avatarData = defaultAvatarDataDictList.GetValueByKey(index);
                    if (avatarData == null)
                    {
                        avatarData = new AvatarData();
                        defaultAvatarDataDictList.Add(index, avatarData);
                    }
                    // Each preset is filled one part at a time as dresses arrive; a later dress
                    // for the same part replaces the earlier one.
                    avatarData.ChangeClothesData(subData);
                }
            }
        }
    }

    public AvatarData currentAvatar
    {
        get
        {
            // Reads the save data on every access.
            return SaveManager.mySaveData.LoadAvatarData();
        }
    }

    public List<DressData> GetDressList(DressData.DressType key)
    {
        return dictListByDressType.GetValueByKey(key);
    }

    public string GetArmatureById(string id)
    {
        var data = GetData<DressData>(id);
        if (data != null)
        {
            return data.armatureName;
        }
        // An unknown id gives an empty string, which AvatarData then stores as the armature name.
        return string.Empty;
    }

    public DressData GetDataByArmature(string name)
    {
        return dictListByArmature.GetValueByKey(name);
    }

    public void UnlockDress(string id)
    {
        // Unlocking an owned id does nothing, so the save and the achievement count change once
        // per dress.
        if (!possessedDressIds.Contains(id))
        {
            possessedDressIds.Add(id);
            SaveManager.mySaveData.SavePossessedDresses(possessedDressIds);
            var data = GetData<DressData>(id);
            if (data != null)
            {
                // Eyes and mouth dresses are saved as owned but do not advance the clothes
                // achievement; an id with no config entry is saved without any achievement.
                if (data.dressType != DressData.DressType.Mouth && data.dressType != DressData.DressType.Eyes)
                {
                    ValsaNor.ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.Clothes, 1);
                }
            }
        }
    }

    public void UnlockDress(AvatarData avatarData)
    {
        // Only parts the player lacks are unlocked, each through the single-id overload above.
        var dresses = avatarData.GetUnpossessedDressDatas();
        for (int i = 0; i < dresses.Count; i++)
        {
            UnlockDress(dresses[i].id);
        }
    }

    public bool IsDressPossessed(string id)
    {
        return possessedDressIds.Contains(id);
    }

    public int GetPossessedCount()
    {
        return possessedDressIds.Count;
    }

    public int GetDefaultAvatarCount()
    {
        return defaultAvatarDataDictList.Count;
    }

    public AvatarData GetDefaultAvatar(int index)
    {
        // This looks up by position in insertion order, while AddData keys presets by the numbers
        // in the default column.
        return defaultAvatarDataDictList.GetValueByIndex(index);
    }

    public string GetLottery(LotteryConfigData data)
    {
        var candidates = new List<DressData>();

        // leftBorder and rightBorder are parallel comma lists of inclusive id ranges; e.g. "1,100"
        // and "10,120" admit ids 1 to 10 and 100 to 120. A dress inside two ranges is added twice
        // and so is twice as likely to be drawn.
        var leftArray = ValsaNor.StringUtil.SplitToInt(data.leftBorder, ',');
        var rightArray = ValsaNor.StringUtil.SplitToInt(data.rightBorder, ',');
        for (int i = 0; i < dataDict.Count; i++)
        {
            var subData = dataDict.GetValueByIndex(i) as DressData;
            var dressId = ValsaNor.StringUtil.ToInt(subData.id);
            for (int j = 0; j < leftArray.Length; j++)
            {
                var left = leftArray[j];
                var right = rightArray[j];
                if (dressId >= left && dressId <= right)
                {
                    candidates.Add(subData);
                }
            }
        }
        // If no item matches, candidates is empty and indexing it throws.
        int randomIndex = Random.Range(0, candidates.Count);
        return candidates[randomIndex].id;
    }
}
