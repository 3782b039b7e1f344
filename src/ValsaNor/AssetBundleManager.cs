/*
 * A lazily created singleton component that owns one model load queue, forwards typed load
 * requests to it and drives it by calling Dequeue on every FixedUpdate. Each Load method wraps
 * path, asset name and target into a request and returns its resultEvent, which reports whether
 * the asset was delivered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using LitJson;
namespace ValsaNor
{
  public class AssetBundleManager : MonoBehaviour 
  {
    /// <summary>
    /// Gates LogProcess output and the asset-name dump in AssetBundleLoadQueueData.DealLoaded.
    /// </summary>
    public static bool enableProcessDebug = true;
    [SerializeField]
    private AssetBundleLoadQueue modelLoadQueue;

     /// <summary>
     /// Reading this creates the manager object if none exists yet.
     /// </summary>
     static public bool initialized{
      get{
        var man =  GetInstance();
        return man.modelLoadQueue != null && man.modelLoadQueue.initialized;
      }
    }

    /// <summary>
    /// Replacing the queue disposes the old one, which unloads every loaded bundle; requests still
    /// queued there are dropped without notification.
    /// </summary>
    static public AssetBundleLoadQueue InitLoader(string localPath, string remotePath)
    {
      var man = GetInstance();
      if (man.modelLoadQueue != null)
      {
        man.modelLoadQueue.Dispose();
      }
      man.modelLoadQueue = new AssetBundleLoadQueue(localPath, remotePath, AssetBundleLoadQueue.QueueType.Model);
      return man.modelLoadQueue;
    }
    static public AssetBundleLoadQueue GetLoadQueue()
    {
      return GetInstance().modelLoadQueue;
    }

    /// <summary>
    /// All Load methods need InitLoader to have run, since they enqueue on modelLoadQueue and
    /// Enqueue needs its remote list.
    /// </summary>
    static public GameBoolEvent LoadPrefab(string path, string name, CallBackUtil.GameObjectCallBack callBack)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, callBack, man.modelLoadQueue);
    }
    static public GameBoolEvent LoadImage(string path, string name, Image img)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, img, man.modelLoadQueue);
    }
    static public GameBoolEvent LoadAudio(string path, string name, AudioSource audioSource)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, audioSource, man.modelLoadQueue);
    }
    static public GameBoolEvent LoadVideo(string path, string name, VideoPlayer videoPlayer)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, videoPlayer, man.modelLoadQueue);
    }
    static public GameBoolEvent LoadBytes(string path, string name, CallBackUtil.BytesCallBack callBack)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, callBack, man.modelLoadQueue);
    }
    static public GameBoolEvent LoadLensFlare(string path, string name, LensFlare lensFlare)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, lensFlare, man.modelLoadQueue);
    }
    static public GameBoolEvent LoadSkybox(string path, string name, Skybox skybox)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, skybox, man.modelLoadQueue);
    }
    static public GameBoolEvent LoadText(string path, string name, CallBackUtil.StringCallBack callBack)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, callBack, man.modelLoadQueue);
    }
    static public GameBoolEvent LoadSprite(string path, string name, CallBackUtil.SpriteCallBack callBack)
    {
      var man = GetInstance();
      return man.Add2LoadQueue(path, name, callBack, man.modelLoadQueue);
    }

    private GameBoolEvent Add2LoadQueue(string path, string assetName, object target, AssetBundleLoadQueue queue)
    {
      var data = new AssetBundleLoadData(path, assetName, target);
      queue.Enqueue(data);
      return data.resultEvent;
    }

    /// <summary>
    /// Joins the arguments with spaces into one log line.
    /// </summary>
    public static void LogProcess(params object[] logs)
    {
      if (enableProcessDebug)
      {
        Debuger.Log(StringUtil.Join(logs, " "));
      }
    }

    /// <summary>
    /// FixedUpdate runs at the fixed physics rate, so loading advances by at most one request per
    /// fixed step.
    /// </summary>
    void FixedUpdate()
    {
      if (modelLoadQueue != null)
      {
        modelLoadQueue.Dequeue();
      }
    }

    void OnDestroy()
    {
      if (modelLoadQueue != null)
      {
        modelLoadQueue.Dispose();
      }
      // Clearing the reference lets the next GetInstance create a fresh manager.
      instance = null;
    }
    #region singleton
    private static AssetBundleManager instance = null;

    /// <summary>
    /// Creates a new GameObject named AssetBundleManager on first use or after the previous one was
    /// destroyed.
    /// </summary>
    public static AssetBundleManager GetInstance()
    { 
      if(instance == null)
      {
        var gameObject = new GameObject("AssetBundleManager");
        instance = gameObject.AddComponent<AssetBundleManager>();
      }
      return instance;
    }
    #endregion
  }
}
