/*
 * Base class for configuration records read from XML element attributes or JSON; Init fills id and
 * subclasses extend it, using the Get helpers to convert attribute text through StringUtil and
 * EnumHelper.
 */
using UnityEngine;
using System;
using System.Xml;
namespace ValsaNor
{
  public class ConfigData  
  {

    /// <summary>
    /// Literal text for an escaped line feed as it appears in exported sheet text; SplitLineBreak
    /// and ReplaceLineBreak turn it into "\n".
    /// </summary>
    public const string EXCEL_NEWLINE = "&#xA;";

    public const string EXCEL_AND = "&amp;";

    public ConfigData() { }

    public virtual void Init(XmlElement xml)
    {
      id = GetString(xml, "id");
    }

    public virtual void Init(LitJson.JsonData json)
    {
      id  = JsonUtil.ToString(json, "id");
    }

    public string id
    {
      get; protected set;
    }

    public bool GetBool(XmlElement xml, string key)
    {
      return StringUtil.ToBool(xml.GetAttribute(key));
    }

    public int GetInt(XmlElement xml, string key)
    {
      return StringUtil.ToInt(xml.GetAttribute(key));
    }

    public float GetFloat(XmlElement xml, string key)
    {
      return StringUtil.ToFloat(xml.GetAttribute(key));
    }

    /// <summary>
    /// A value containing % has it replaced by a space and the parsed number divided by 100, so
    /// "50%" gives 50/100; other values are parsed as they are.
    /// </summary>
    public float GetPercent(XmlElement xml, string key)
    {
      string val = xml.GetAttribute(key);
      if (val.Contains("%"))
      {
        val = val.Replace("%", " ");
        return StringUtil.ToFloat(val) / 100;
      }
      else
      {
        return StringUtil.ToFloat(val);
      }
    }

    public long GetLong(XmlElement xml, string key)
    {
      return StringUtil.ToLong(xml.GetAttribute(key));
    }

    public double GetDouble(XmlElement xml, string key)
    {
      return StringUtil.ToDouble(xml.GetAttribute(key));
    }

    /// <summary>
    /// GetEnum maps the attribute's integer code; GetEnumByKey below maps its text.
    /// </summary>
    public T GetEnum<T>(XmlElement xml, string key)
    {
      return EnumHelper.GetEnumByCode<T>(GetInt(xml, key));
    }

    public T GetEnumByKey<T>(XmlElement xml, string key)
    {
      return EnumHelper.GetEnumByKey<T>(GetString(xml, key));
    }

    public string GetString(XmlElement xml, string key)
    {
      return xml.GetAttribute(key);
    }

    public string[] GetSplit(XmlElement xml, string key, char c)
    {
      return StringUtil.Split(xml.GetAttribute(key), c);
    }

    public int[] GetSplitInt(XmlElement xml, string key, char c)
    {
      return StringUtil.SplitToInt(xml.GetAttribute(key), c);
    }

    public float[] GetSplitFloat(XmlElement xml, string key, char c)
    {
      return StringUtil.SplitToFloat(xml.GetAttribute(key), c);
    }

    public T[] GetSplitEnum<T>(XmlElement xml, string key, char c)
    {
      return StringUtil.SplitToEnum<T>(xml.GetAttribute(key), c);
    }


    public string[] SplitLineBreak(string value)
    {
      return StringUtil.Split(value.Replace(EXCEL_NEWLINE, "\n"), '\n');
    }

    public string ReplaceLineBreak(string value, string replace)
    {
      // Both escaped and real line breaks are replaced, e.g. "a&#xA;b" with "<br>" gives "a<br>b".
      return value.Replace(EXCEL_NEWLINE, "\n").Replace("\n", replace);
    }


    /// <summary>
    /// GetAttribute returns an empty string for a missing attribute, so this is how to tell missing
    /// from empty.
    /// </summary>
    public bool HasAttribute(XmlElement xml, string key)
    {
      return xml.HasAttribute(key);
    }
  }
}
