/*
 * Keeps asset bundle file lists for a local cache folder and a remote source, and loads bundles
 * one at a time as Dequeue is polled. Initialization reads the local list and gets the remote
 * list, either from disk or over HTTP with an md5 check against a cached copy, then raises
 * InitEvent. Enqueue adds requests; Dequeue picks one, downloads and LZMA-decompresses it into the
 * local folder when its md5 differs from the remote list, then opens the bundle, caches it by path
 * and hands it to the request's DealLoaded. The local list is written back once the queue empties
 * after a change.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.IO;
using System.Xml;
using LitJson;
using System.Collections.Generic;
namespace ValsaNor
{
  public class AssetBundleLoadQueueInitEvent : UnityEvent<bool, string>{}

  public class AssetBundleLoadQueue
  {

    public const string STREAMINGASSETS_PATH = "Bundles";

    public delegate void LoadedCallBack(bool success, AssetBundleLoadQueueData result);

    public const string INIT_ERROR_LOAD_REMOTE_MD5_FAILED = "LoadRemoteMD5Failed";
    public const string INIT_ERROR_LOAD_REMOTE_XML_FAILED = "LoadRemoteXMLFailed";

    public AssetBundleLoadQueueInitEvent InitEvent = new AssetBundleLoadQueueInitEvent();

    /// <summary>
    /// Opened bundles by path; a later request for the same path reuses the bundle instead of
    /// opening the file again.
    /// </summary>
    private Dictionary<string, AssetBundleCacheData> cacheDict;
    private List<AssetBundleLoadQueueData> loadQueue;

    private QueueType queueType;

    public enum QueueType
    {
      Model,
      Concept
    }

    /// <summary>
    /// True when remoteRoot lacks "http": the remote list and bundles are then read from disk, and
    /// no download ever sets isRemoteLoading.
    /// </summary>
    private bool useLocalRemoteFile = true;

    private string localRoot;
    private string remoteRoot;

    private Dictionary<string, AssetBundleFileInfo> localFileDict;
    private Dictionary<string, AssetBundleFileInfo> remoteFileDict;

    private bool assetBundleFileInfoInitialized; 
    /// <summary>
    /// Set once an installed bundle updates localFileDict; Dequeue saves the list when the queue is
    /// next empty.
    /// </summary>
    private bool localFileChanged;

    /// <summary>
    /// Static, so all queue instances share one download slot; with lastRemoteLoadTime, a new
    /// download may start after REMOTE_LOAD_TIMEOUT even if the last one never reported back.
    /// </summary>
    private static bool isRemoteLoading;
    private static float lastRemoteLoadTime;
    private const float REMOTE_LOAD_TIMEOUT = 60;

    private URLRequestQueueData currentURLRequestQueueData;
    /// <summary>
    /// Raised in Enqueue and lowered in DealLoaded, so it sums bytesTotal of unfinished requests.
    /// </summary>
    private long totalBytesLoading;

    public AssetBundleLoadQueue(string localRoot, string remoteRoot, QueueType queueType) 
    {
      cacheDict = new Dictionary<string, AssetBundleCacheData>();
      loadQueue = new List<AssetBundleLoadQueueData>();
      this.queueType = queueType;
      // In local mode this raises InitEvent before the constructor returns, so listeners added
      // afterwards miss it; initialized still reports the result.
      InitAssetBundleFileInfo(localRoot, remoteRoot);
    }

    public bool initialized
    {
      get{return assetBundleFileInfoInitialized;}
    }

    public void InitAssetBundleFileInfo(string localRoot, string remoteRoot)
    {
      assetBundleFileInfoInitialized = false;
      // Both roots get the platform folder combined on, and each list sits beside its folder, e.g.
      // the local list is the Android folder path plus ".xml".
      this.localRoot = Path.Combine(localRoot, AssetBundleUtility.GetPlatformFolderForAssetBundles());
      this.remoteRoot = Path.Combine(remoteRoot, AssetBundleUtility.GetPlatformFolderForAssetBundles());
      AssetBundleManager.LogProcess(queueType + " ==== Init assetbundle load queue =====");
      AssetBundleManager.LogProcess(queueType + " local root : " + this.localRoot);
      AssetBundleManager.LogProcess(queueType + " remote root : " + this.remoteRoot);

      useLocalRemoteFile = !StringUtil.Contains(this.remoteRoot, "http");

      // Without a saved local list, the list shipped as a Resources TextAsset at Bundles/<platform
      // folder> is used.
      if (!DGFileUtil.IsFileExist(this.localRoot + ".xml"))
      {
        string path = Path.Combine(STREAMINGASSETS_PATH, AssetBundleUtility.GetPlatformFolderForAssetBundles());
        XmlDocument xmlDoc = new XmlDocument();
        var textAsset =  Resources.Load<TextAsset>(path);
        xmlDoc.LoadXml(textAsset.text);
        localFileDict = AssetBundleUtility.LoadAssetBundleFileInfo(xmlDoc);
      }
      else
      {
        localFileDict = AssetBundleUtility.LoadAssetBundleFileInfo(this.localRoot);
      }
      if (useLocalRemoteFile)
      {
        remoteFileDict = AssetBundleUtility.LoadAssetBundleFileInfo(this.remoteRoot);
        AssetBundleManager.LogProcess(string.Concat(queueType, " Init remote fileinfos by local, ", remoteFileDict.Count, " in total"));
        assetBundleFileInfoInitialized = true;
        InitEvent.Invoke(true, string.Empty);
      }
      else
      {
        AssetBundleManager.LogProcess("Load remote md5", this.remoteRoot + ".txt");
        // The .txt holds the md5 of the remote list's XML, so the full list is downloaded only
        // when it differs from the cached copy.
        URLRequest.Enqueue(this.remoteRoot + ".txt").ResultEvent.AddListener(OnRemoteMD5Loaded);
      }
    }

    private void OnRemoteMD5Loaded(URLRequestResult result)
    {
      if (result.success)
      {
        // The cache path is localRoot with "Remote.xml" appended directly, e.g. a root ending in
        // Android gives a file named AndroidRemote.xml beside that folder.
        var localMD5 = MD5Util.GetFileHash(localRoot + "Remote.xml");
        if (localMD5.Equals(result.GetString()))
        {
          remoteFileDict = AssetBundleUtility.LoadAssetBundleFileInfo(localRoot + "Remote");
          Debuger.Log(string.Concat(queueType, " Init remote fileinfos by local cache, ", remoteFileDict.Count, " in total"));
          assetBundleFileInfoInitialized = true;
          InitEvent.Invoke(true, string.Empty);
        }
        else
        {
          AssetBundleManager.LogProcess("Load remote xml", remoteRoot + ".xml");
          URLRequest.Enqueue(remoteRoot + ".xml").ResultEvent.AddListener(OnRemoteXMLLoaded);
        }
      }
      else
      {
        Debuger.LogError(queueType + " Load remote md5 failed");
        InitEvent.Invoke(false, INIT_ERROR_LOAD_REMOTE_MD5_FAILED);
      }
    }

    private void OnRemoteXMLLoaded(URLRequestResult result)
    {
      if (result.success)
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(result.GetString());
        remoteFileDict = AssetBundleUtility.LoadAssetBundleFileInfo(xmlDoc);
        AssetBundleManager.LogProcess(string.Concat(queueType, " Update remote fileinfos, ", remoteFileDict.Count, " in total"));

        // save local remote file
        string path = localRoot + "Remote.xml";
        Debuger.Log(queueType + " save remote xml, " + path);
        DGFileUtil.CreateDirectoryWhenNotExists(path);          
        xmlDoc.Save(path);

        assetBundleFileInfoInitialized = true;
        InitEvent.Invoke(true, string.Empty);
      }
      else
      {
        Debuger.LogError(queueType + " Load remote config failed");
        InitEvent.Invoke(false, INIT_ERROR_LOAD_REMOTE_XML_FAILED);
      }
    }

    public void Enqueue(AssetBundleLoadData data, bool skipAssetBundle = false)
    {
      AssetBundleManager.LogProcess("Enqueue", data.path);
      AssetBundleFileInfo remote = null;
      // Requires remoteFileDict to be loaded; a path not in it is queued with size 0 and fails
      // later in Dequeue.
      remoteFileDict.TryGetValue(data.path, out remote);
      var size = remote == null ? 0 : remote.size;
      AssetBundleLoadQueueData queueData = new AssetBundleLoadQueueData(data, size, skipAssetBundle);
      loadQueue.Add(queueData);
      totalBytesLoading += queueData.bytesTotal; 
    }

    /// <summary>
    /// Polled each FixedUpdate by AssetBundleManager and handles at most one request per call;
    /// nothing happens before initialization succeeds.
    /// </summary>
    public void Dequeue()
    {
      if (!assetBundleFileInfoInitialized)
      {
        return;
      }
      if (loadQueue.Count == 0)
      {
        if (localFileChanged)
        {
          localFileChanged = false;
          AssetBundleUtility.SaveAssetBundleFileInfo(localFileDict, localRoot);
        }
        return;
      }
      AssetBundleLoadQueueData queueData = null;

      // Takes the first request in order, skipping only ones already flagged for download while a
      // download runs, so bundles that are installed are not held up.
      for (int i = 0; i < loadQueue.Count; i++) 
      {
        AssetBundleLoadQueueData _queueData = loadQueue[i];
        if (_queueData.needRemoteLoad && isRemoteLoading)
        {
          continue;
        }
        queueData = _queueData; 
        break;
      }
      if (queueData == null)
      {
        return;
      }
      AssetBundleManager.LogProcess("Dequeue " + queueData.path);
      AssetBundleFileInfo local = null;
      localFileDict.TryGetValue(queueData.path, out local);
      AssetBundleFileInfo remote = null;
      remoteFileDict.TryGetValue(queueData.path, out remote);

      // A path missing from the remote list fails at once, even with a local copy present.
      if (remote == null)
      {
        AssetBundleManager.LogProcess(queueType + " AssetBundle(" + queueData.path + ") not exist");
        loadQueue.Remove(queueData);
        DealLoaded(queueData, false);
        return;
      }

      // needRemoteLoad stays set so later passes skip this request while a download runs; if
      // blocked now, the request stays queued for a later call.
      if (local == null || !local.md5.Equals(remote.md5))
      {
        var remotePath = Path.Combine(remoteRoot, queueData.path);
        queueData.needRemoteLoad = true;
        if (!isRemoteLoading || GameTime.time - lastRemoteLoadTime > REMOTE_LOAD_TIMEOUT)
        {
          if (useLocalRemoteFile)
          {
            loadQueue.Remove(queueData);
            // Local mode reads and decompresses synchronously inside this call.
            UnzipRemoteFile(File.ReadAllBytes(remotePath), queueData);
          }
          else
          {
            AssetBundleManager.LogProcess("Load remote asset", remotePath);
            isRemoteLoading = true;
            lastRemoteLoadTime = GameTime.time;
            loadQueue.Remove(queueData);
            currentURLRequestQueueData = URLRequest.Enqueue(remotePath, null, URLRequest.Method.GET, queueData);
            currentURLRequestQueueData.ResultEvent.AddListener(OnRemoteAssetBundleLoaded);
          }
        }
        return;
      }
      loadQueue.Remove(queueData);
      DealAssetBundle(queueData);
    }

    private void OnRemoteAssetBundleLoaded(URLRequestResult result)
    {
      // Cleared on any outcome so the next Dequeue can start another download.
      isRemoteLoading = false;
      var queueData = result.target.extra as AssetBundleLoadQueueData;
      // currentURLRequestQueueData is cleared only when it still refers to this request; a later
      // download that finished first may have cleared it already.
      if (currentURLRequestQueueData != null && currentURLRequestQueueData.extra == result.target.extra)
      {
        currentURLRequestQueueData = null;
      }
      if (result.success)
      {
        UnzipRemoteFile(result.GetBytes(), queueData);
      }
      else
      {
        DealLoaded(queueData, false);
      }
      if (loadQueue.Count == 0)
      {
        totalBytesLoading = 0;
      }
    }

    /// <summary>
    /// Decompresses into localRoot/path, then copies the remote md5 and size into localFileDict; a
    /// failure while decompressing fails the request before the list changes.
    /// </summary>
    private void UnzipRemoteFile(byte[] bytes, AssetBundleLoadQueueData queueData)
    {
      AssetBundleManager.LogProcess("Unzip remote file", queueData.path);
      AssetBundleFileInfo local = null;
      localFileDict.TryGetValue(queueData.path, out local);
      AssetBundleFileInfo remote = null;
      remoteFileDict.TryGetValue(queueData.path, out remote);
      try
      {
        var localPath = Path.Combine(localRoot , queueData.path);
        if (!IsInsideLocalRoot(localPath))
        {
          Debuger.LogError(queueType + " AssetBundle path outside local root: " + queueData.path);
          DealLoaded(queueData, false);
          return;
        }
        SevenZipManager.DecompressFileLZMA(bytes, localPath);
        if (local == null)
        {
          local = new AssetBundleFileInfo(remote.path, remote.md5, remote.size); 
          localFileDict.Add(remote.path, local);
        }
        else
        {
          local.md5 = remote.md5;
          local.size = remote.size;
        }
        localFileChanged = true;
        DealAssetBundle(queueData);
      }
      catch (Exception e)
      {
        Debuger.LogException(e);
        DealLoaded(queueData, false);
      }
    }

    /// <summary>
    /// Appending a separator to the full root stops ".../Android" from matching ".../Android2/x",
    /// and paths that climb out with ".." are rejected; the comparison is case-sensitive.
    /// </summary>
    private bool IsInsideLocalRoot(string path)
    {
      var root = Path.GetFullPath(localRoot).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      var full = Path.GetFullPath(path);
      return full.StartsWith(root, StringComparison.Ordinal);
    }

    /// <summary>
    /// Install-only requests succeed here; others reuse the cache, else open the local file, else
    /// the copy shipped under Resources Bundles/&lt;platform&gt;/&lt;path&gt;.
    /// </summary>
    private void DealAssetBundle(AssetBundleLoadQueueData queueData)
    {
      if (queueData.skipAssetBundle)
      {
        DealLoaded(queueData, true);
        return;
      }

      AssetBundleCacheData cacheData = null;
      cacheDict.TryGetValue(queueData.path, out cacheData);
      if (cacheData != null)
      {
        cacheData.lastLoadTime = GameTime.time;
        queueData.assetBundle = cacheData.assetBundle;
        DealLoaded(queueData, true);
        return;
      }

      AssetBundle assetbundle = null;

      var localPath = Path.Combine(localRoot , queueData.path);
      if (DGFileUtil.IsFileExist(localPath))
      {
        assetbundle = AssetBundle.LoadFromFile(localPath);
      }
      else
      {
        string path = Path.Combine(AssetBundleUtility.GetPlatformFolderForAssetBundles(), queueData.path);
        path = Path.Combine(STREAMINGASSETS_PATH, path);
        var textAsset =  Resources.Load<TextAsset>(path);
        var bytes = textAsset.bytes;
        assetbundle = AssetBundle.LoadFromMemory(bytes);  
      }

      if (assetbundle == null)
      {
        DealLoaded(queueData, false);
      }
      else
      {
        cacheData = new AssetBundleCacheData(queueData.path, assetbundle);
        if (cacheDict.ContainsKey(cacheData.path))
        {
          Debuger.LogWarning(queueType + " update a already cached assetBundle");
          cacheDict[cacheData.path] = cacheData;
        }
        else
        {
          cacheDict.Add(cacheData.path, cacheData);
        }
        queueData.assetBundle = assetbundle;
        DealLoaded(queueData, true);
      }
    }
    private void DealLoaded(AssetBundleLoadQueueData queueData, bool success)
    {
      totalBytesLoading -= queueData.bytesTotal;
      queueData.DealLoaded(success);
    }

    /// <summary>
    /// Queues out-of-date bundles for install without opening them. A null or empty list means the
    /// whole remote list, and an empty list passed in is filled in place; unknown paths are
    /// skipped. Returns the whole queue length, earlier requests included.
    /// </summary>
    public int Perload(List<string> fileList)
    {
      if (fileList == null)
      {
        fileList = new List<string>();
      }
      if (fileList.Count == 0)
      {
        foreach (var keyvalue in remoteFileDict)
        {
          fileList.Add(keyvalue.Value.path);
        }
      }
      for (int i = 0; i < fileList.Count; i++)
      {
        var file = fileList[i];
        AssetBundleFileInfo remote = null;
        remoteFileDict.TryGetValue(file, out remote);
        if (remote == null)
        {
          continue;
        }
        AssetBundleFileInfo local = null;
        localFileDict.TryGetValue(file, out local);
        if (local == null || !local.md5.Equals(remote.md5))
        {
          // This constructor leaves resultEvent null, so no one is notified when these finish.
          Enqueue(new AssetBundleLoadData(file), true);
        }
      }
      return loadQueue.Count;
    }

    /// <summary>
    /// Counts the running download by its progress, e.g. 1000 pending bytes with a 400-byte bundle
    /// at progress 0.5 gives 1000 - 200 = 800.
    /// </summary>
    public long bytesLeft
    {
      get
      {
        if (currentURLRequestQueueData != null)
        {
          var data = currentURLRequestQueueData.extra as AssetBundleLoadQueueData;
          if (data != null)
          {
            return totalBytesLoading - (long)(data.bytesTotal * currentURLRequestQueueData.progress);
          }
        }
        return totalBytesLoading; 
      }
    }

    /// <summary>
    /// Stays true while a download runs after its request has left the queue.
    /// </summary>
    public bool isLoadingRemote
    {
      get{return loadQueue.Count > 0 || currentURLRequestQueueData != null;}
    }

    public bool isLoading
    {
      get{return loadQueue.Count > 0;}
    }

    /// <summary>
    /// UnloadAllAssetBundles(true) unloads every bundle in the player, not just this queue's, with
    /// their loaded objects; requests still queued are dropped without notification.
    /// </summary>
    public void Dispose()
    {
      AssetBundle.UnloadAllAssetBundles(true);
      cacheDict.Clear();
      loadQueue.Clear();
    }

    private class AssetBundleCacheData
    {
      public string path;
      public AssetBundle assetBundle;
      public float lastLoadTime;

      public AssetBundleCacheData(string path, AssetBundle assetBundle)
      {
        this.path = path;
        this.assetBundle = assetBundle;
        this.lastLoadTime = GameTime.time;
      }
    }
  }
}
