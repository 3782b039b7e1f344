/*
 * Holds one asset bundle entry's path, md5 and size; the path setter turns backslashes into
 * forward slashes and leaves null as null.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using LitJson;
namespace ValsaNor
{
  public class AssetBundleFileInfo
  {
    private string _path;

    public AssetBundleFileInfo(string path, string md5, long size)
    {
      this.path = path;
      this.md5 = md5;
      this.size = size;
    }

    public string path 
    {
      get{ return _path;}
      set{ _path = value == null ? value : value.Replace("\\", "/");} 
    }
    public string md5;
    public long size;
  }
}
