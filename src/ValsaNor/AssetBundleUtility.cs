/*
 * Maps the running platform to its bundle folder name, and reads and writes the XML file lists the
 * load queue compares. A list is an assetbundle root with one f element per bundle carrying p
 * (path), m (md5) and s (size); saving also writes the md5 of that XML beside it as a .txt.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using LitJson;
using System.Collections.Generic;
namespace ValsaNor
{
  public class AssetBundleUtility
  {
    public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
    {
      switch (platform)
      {
        case RuntimePlatform.Android:
          return "Android";
        case RuntimePlatform.IPhonePlayer:
          return "iOS";
        case RuntimePlatform.WindowsPlayer:
          return "Windows";
        case RuntimePlatform.OSXPlayer:
          return "OSX";
        // Any other platform, the editor included, falls back to "Android".
        default:
          return "Android";
      }
    }

    public static string GetPlatformFolderForAssetBundles()
    {
      return GetPlatformFolderForAssetBundles(Application.platform);
    }

    public static Dictionary<string, AssetBundleFileInfo> LoadAssetBundleFileInfo(string path)
    {
      var xmlPath = path + ".xml";
      // A missing file yields an empty list rather than an error.
      if (!File.Exists(xmlPath))
      {
        Debuger.LogWarning(xmlPath + " file not exist");
        return new Dictionary<string, AssetBundleFileInfo>();
      }
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.Load(xmlPath);
      return AssetBundleUtility.LoadAssetBundleFileInfo(xmlDoc);
    }

    public static Dictionary<string, AssetBundleFileInfo> LoadAssetBundleFileInfo(XmlDocument xml)
    {
      Dictionary<string, AssetBundleFileInfo> _dict = new Dictionary<string, AssetBundleFileInfo>();
      XmlNodeList nodeList = xml.SelectNodes("assetbundle/f");
      for (int i = 0; i < nodeList.Count; i++)
      {
        var node = nodeList[i];
        // A node without p, m or s fails on the null attribute, and a repeated p fails in
        // Dictionary.Add.
        var path = node.Attributes["p"].Value;
        var md5 = node.Attributes["m"].Value;
        var size = node.Attributes["s"].Value;
        // The key keeps p as written, while the stored info's path has backslashes turned into
        // slashes.
        _dict.Add(path, new AssetBundleFileInfo(path, md5, StringUtil.ToLong(size)));
      }
      return _dict;
    }
    public static void SaveAssetBundleFileInfo(Dictionary<string, AssetBundleFileInfo> dict, string path)
    {
      var _xml = new XmlDocument();
      XmlElement xmlEle = _xml.CreateElement("assetbundle");
      _xml.AppendChild(xmlEle);

      foreach (var keyvalue in dict) {
        var fileInfo = keyvalue.Value;
        XmlElement childEle = _xml.CreateElement("f");
        XmlAttribute pathAttr= _xml.CreateAttribute("p");
        pathAttr.Value = fileInfo.path;
        childEle.Attributes.Append(pathAttr);
        //创建一个XmlAttribute
        XmlAttribute md5Attr= _xml.CreateAttribute("m");
        md5Attr.Value = fileInfo.md5;
        childEle.Attributes.Append(md5Attr);
        //创建一个XmlAttribute
        XmlAttribute sizeAttr= _xml.CreateAttribute("s");
        sizeAttr.Value = fileInfo.size.ToString();
        childEle.Attributes.Append(sizeAttr);
        _xml.DocumentElement.AppendChild(childEle);
      }
      var xmlPath = path + ".xml";
      _xml.Save(xmlPath);
      // The .txt holds the hash of the saved XML file, the value the queue compares against a
      // remote list's .txt.
      var md5Str = MD5Util.GetFileHash(xmlPath);
      File.WriteAllText(path + ".txt", md5Str);
    }
  }
}
