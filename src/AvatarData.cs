/*
 * Holds one outfit as eight armature names, one per body part, and moves it between JSON, XML
 * attributes and DressData records. The JSON constructor turns dress ids into armature names
 * through DressManager. The XML constructor and SaveXml read and write the names directly under
 * the attribute constants, so XML round-trips through the same keys. ChangeClothesData updates one
 * part at a time, and GetDresses gives the fixed part order that IsSame and the DressData lookups
 * walk.
 */
using UnityEngine;
using LitJson;
using System.Xml;
using System.Collections.Generic;

public class AvatarData
{
    /// <summary>
    /// XML attribute keys shared by the XmlElement constructor and SaveXml; renaming one stops data
    /// saved under the old key from loading.
    /// </summary>
    public const string HEADWEAR_ATTR = "HeadWear";
    public const string EYES_ATTR = "Eye";
    public const string MOUTH_ATTR = "Mouse";
    public const string HEAD_ATTR = "Head";
    public const string COAT_ATTR = "Top";
    public const string SKIRT_ATTR = "Dress";
    public const string SHOE_ATTR = "Shoe";
    public const string WING_ATTR = "Wing";

    public string headwear;
    public string eyes;
    public string mouth;
    public string head;
    public string coat;
    public string skirt;
    public string shoe;
    public string wing;
    public AvatarData()
    {

    }

    public AvatarData(JsonData json)
    {
        // Each JSON value is a dress id, not an armature name; GetArmatureById turns it into the
        // armature name and gives an empty string for an unknown id. The JSON keys differ from the
        // field names in places, e.g. "clothes" fills coat and "shoes" fills shoe.
        var manager = ValsaNor.ConfigHelper.GetManager<DressManager>();
        headwear = manager.GetArmatureById(ValsaNor.JsonUtil.ToString(json, "headwear"));
        eyes = manager.GetArmatureById(ValsaNor.JsonUtil.ToString(json, "eyes"));
        mouth = manager.GetArmatureById(ValsaNor.JsonUtil.ToString(json, "mouth"));
        head = manager.GetArmatureById(ValsaNor.JsonUtil.ToString(json, "head"));
        coat = manager.GetArmatureById(ValsaNor.JsonUtil.ToString(json, "clothes"));
        skirt = manager.GetArmatureById(ValsaNor.JsonUtil.ToString(json, "skirt"));
        shoe = manager.GetArmatureById(ValsaNor.JsonUtil.ToString(json, "shoes"));
        wing = manager.GetArmatureById(ValsaNor.JsonUtil.ToString(json, "wing"));
    }

    public AvatarData(XmlElement xml)
    {
        // XmlElement.GetAttribute returns an empty string for an absent attribute, so a part
        // missing from the XML ends up empty rather than null.
        headwear = xml.GetAttribute(HEADWEAR_ATTR);
        eyes = xml.GetAttribute(EYES_ATTR);
        mouth = xml.GetAttribute(MOUTH_ATTR);
        head = xml.GetAttribute(HEAD_ATTR);
        coat = xml.GetAttribute(COAT_ATTR);
        skirt = xml.GetAttribute(SKIRT_ATTR);
        shoe = xml.GetAttribute(SHOE_ATTR);
        wing = xml.GetAttribute(WING_ATTR);
    }

    public void SaveXml(XmlElement xml)
    {
        xml.SetAttribute(HEADWEAR_ATTR, headwear);
        xml.SetAttribute(EYES_ATTR, eyes);
        xml.SetAttribute(MOUTH_ATTR, mouth);
        xml.SetAttribute(HEAD_ATTR, head);
        xml.SetAttribute(COAT_ATTR, coat);
        xml.SetAttribute(SKIRT_ATTR, skirt);
        xml.SetAttribute(SHOE_ATTR, shoe);
        xml.SetAttribute(WING_ATTR, wing);
    }

    public void ChangeClothesData(DressData dressData)
    {
        // Only the eight parts stored here are handled; a DressData whose bodyPart is None, a
        // sleeve or a shoulder leaves the outfit unchanged.
        if (dressData.bodyPart == DressData.BodyPart.Head)
        {
            head = dressData.armatureName;
        }
        else if (dressData.bodyPart == DressData.BodyPart.Skirt)
        {
            skirt = dressData.armatureName;
        }
        else if (dressData.bodyPart == DressData.BodyPart.Shoe)
        {
            shoe = dressData.armatureName;
        }
        else if (dressData.bodyPart == DressData.BodyPart.Headwear)
        {
            headwear = dressData.armatureName;
        }
        else if (dressData.bodyPart == DressData.BodyPart.Coat)
        {
            coat = dressData.armatureName;
        }
        else if (dressData.bodyPart == DressData.BodyPart.Wings)
        {
            wing = dressData.armatureName;
        }
        else if (dressData.bodyPart == DressData.BodyPart.Eyes)
        {
            eyes = dressData.armatureName;
        }
        else if (dressData.bodyPart == DressData.BodyPart.Mouth)
        {
            mouth = dressData.armatureName;
        }
    }

    public AvatarData Copy()
    {
        // A field-by-field copy is enough because strings are immutable, so changing the copy
        // never affects this instance.
        var data = new AvatarData();
        data.headwear = headwear;
        data.eyes = eyes;
        data.mouth = mouth;
        data.head = head;
        data.coat = coat;
        data.skirt = skirt;
        data.shoe = shoe;
        data.wing = wing;
        return data;
    }

    public bool IsSame(AvatarData avatarData)
    {
        var myDresses = GetDresses();
        var otherDresses = avatarData.GetDresses();
        // Both lists come from GetDresses and always have eight entries in the same order, so part
        // i is compared with part i; != on strings compares contents.
        for (int i = 0; i < myDresses.Count; i++)
        {
            if (myDresses[i] != otherDresses[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Adds one entry per part; a part whose armature is empty or not in the config is left out.
    /// </summary>
    public List<DressData> GetDressDatas()
    {
        var datas = new List<DressData>();
        var dresses = GetDresses();
        foreach (var dress in dresses)
        {
            var data = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(dress);
            if (data != null)
            {
                datas.Add(data);
            }
        }
        return datas;
    }

    /// <summary>
    /// A part whose armature is empty or unknown has nothing to buy and is skipped.
    /// </summary>
    public List<DressData> GetUnpossessedDressDatas()
    {
        var datas = new List<DressData>();
        var dresses = GetDresses();
        // Ownership is checked by the DressData id, not by the armature name held in this outfit.
        var possessed = ValsaNor.ConfigHelper.GetManager<DressManager>().possessedDressIds;
        foreach (var dress in dresses)
        {
            var data = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(dress);
            if (data != null && !possessed.Contains(data.id))
            {
                datas.Add(data);
            }
        }
        return datas;
    }

    /// <summary>
    /// IsSame pairs parts by position in this list; both of its lists are built here, so changing
    /// the order keeps them aligned.
    /// </summary>
    List<string> GetDresses()
    {
        var list = new List<string>();
        list.Add(headwear);
        list.Add(eyes);
        list.Add(mouth);
        list.Add(head);
        list.Add(coat);
        list.Add(skirt);
        list.Add(shoe);
        list.Add(wing);
        return list;
    }
}
