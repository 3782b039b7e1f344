/*
 * Describes one load request: bundle path, asset name and target; only the three-argument
 * constructor creates resultEvent, the path-only one leaves it null.
 */
using UnityEngine;
using LitJson;
namespace ValsaNor
{
  public class AssetBundleLoadData 
  {
    public string path;
    public string name;
    public object target;

    public GameBoolEvent resultEvent;

    public AssetBundleLoadData(string path, string name, object target)
    {
      this.path = path;
      this.name = name;
      this.target = target;
      resultEvent = new GameBoolEvent();
    }

    public AssetBundleLoadData(string path)
    {
      this.path = path;
    }
  }
}
