/*
 * Carries one queued request through loading and delivers its result. DealLoaded, called by the
 * queue once a request finishes, loads the named asset from the opened bundle with the type that
 * fits the target, either a component field or a callback, re-resolves shaders on all of the
 * bundle's materials, then raises resultEvent with the final success flag and removes its
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Video;
using System;
namespace ValsaNor
{
  public class AssetBundleLoadQueueData
  {
    public AssetBundle assetBundle;
    public int hashCode;
    /// <summary>
    /// True for install-only requests; DealLoaded then has no bundle and reports success without
    /// touching a target.
    /// </summary>
    public bool skipAssetBundle;
    /// <summary>
    /// Set by Dequeue once the request is known to need a download.
    /// </summary>
    public bool needRemoteLoad;
    /// <summary>
    /// Size from the remote list, or 0 when unknown; counted into the queue's pending bytes.
    /// </summary>
    public long bytesTotal;

    private AssetBundleLoadData data;

    public AssetBundleLoadQueueData(AssetBundleLoadData data, long bytesTotal, bool skipAssetBundle = false)
    {
      this.data = data;
      this.bytesTotal = bytesTotal;
      this.skipAssetBundle = skipAssetBundle;
    }

    public string path
    {
      get{return data.path;}
    }

    public void DealLoaded(bool success)
    {
      AssetBundleManager.LogProcess(path, "loaded", success.ToString(), assetBundle, data.target);
      // Target handling needs an opened bundle; on failure no target is set or called back, and
      // only resultEvent reports the outcome.
      if (success && assetBundle != null)
      {
        try
        {
          if (AssetBundleManager.enableProcessDebug)
          {
            var allAssetNames = assetBundle.GetAllAssetNames();
            var allAssetNameStr = string.Empty;
            for (int i = 0; i < allAssetNames.Length; i++)
            {
              // Builds the list with a leading comma, e.g. ",a,b" for two assets.
              allAssetNameStr += "," + allAssetNames[i];
            }
            AssetBundleManager.LogProcess("AllAssetNames", allAssetNameStr);
          }
          // Only the first matching target type is handled. Component targets get whatever
          // LoadAsset returns, null if the name is missing, while the callback targets below get
          // null explicitly; a target of no listed type gets nothing, but materials are still
          // refreshed.
          if (data.target is Image)
          {
            var img = data.target as Image;
            img.sprite = assetBundle.LoadAsset<Sprite>(data.name);
            AssetBundleManager.LogProcess("Image sprite set", img.sprite);
          }
          else if (data.target is CallBackUtil.GameObjectCallBack)
          {
            var callBack = data.target as CallBackUtil.GameObjectCallBack;
            var gameObject = assetBundle.LoadAsset<GameObject>(data.name);
            AssetBundleManager.LogProcess("GameObject callBack", gameObject);
            callBack.Invoke(gameObject);
          }
          else if (data.target is AudioSource)
          {
            var audioSource = data.target as AudioSource;
            audioSource.clip = assetBundle.LoadAsset<AudioClip>(data.name);
            AssetBundleManager.LogProcess("AudioSource clip set", audioSource.clip);
          }
          else if (data.target is VideoPlayer)
          {
            var videoPlayer = data.target as VideoPlayer;
            videoPlayer.clip = assetBundle.LoadAsset<VideoClip>(data.name);
            AssetBundleManager.LogProcess("VideoSource clip set", videoPlayer.clip);
          }
          else if (data.target is LensFlare)
          {
            var lensFlare = data.target as LensFlare;
            lensFlare.flare = assetBundle.LoadAsset<Flare>(data.name);
            AssetBundleManager.LogProcess("LensFlare flare set", lensFlare.flare);
          }
          else if (data.target is Skybox)
          {
            var skybox = data.target as Skybox;
            skybox.material = assetBundle.LoadAsset<Material>(data.name);
            AssetBundleManager.LogProcess("Skybox material set", skybox.material);
          }
          else if (data.target is CallBackUtil.BytesCallBack)
          {
            var callBack = data.target as CallBackUtil.BytesCallBack;
            var textAsset = assetBundle.LoadAsset<TextAsset>(data.name);
            if (textAsset != null)
            {
              AssetBundleManager.LogProcess("Bytes callBack", textAsset.bytes.Length);
              callBack.Invoke(textAsset.bytes);
            }
            else
            {
              AssetBundleManager.LogProcess("Bytes callBack null");
              callBack.Invoke(null);
            }
          }
          else if (data.target is CallBackUtil.StringCallBack)
          {
            var callBack = data.target as CallBackUtil.StringCallBack;
            var txtAsset = assetBundle.LoadAsset<TextAsset>(data.name);
            if (txtAsset != null)
            {
              AssetBundleManager.LogProcess("String callBack", txtAsset.text);
              callBack.Invoke(txtAsset.text);
            }
            else
            {
              AssetBundleManager.LogProcess("String callBack null");
              callBack.Invoke(null);
            }
          }
          else if (data.target is CallBackUtil.SpriteCallBack)
          {
            var callBack = data.target as CallBackUtil.SpriteCallBack;
            var sprite = assetBundle.LoadAsset<Sprite>(data.name);
            if (sprite != null)
            {
              AssetBundleManager.LogProcess("Sprite callBack", sprite);
              callBack.Invoke(sprite);
            }
            else
            {
              AssetBundleManager.LogProcess("Sprite callBack null");
              callBack.Invoke(null);
            }
          }
          // Swaps each material's shader for the one Shader.Find returns under the same name,
          // keeping the bundled shader with a warning when none is found.
          foreach(var material in assetBundle.LoadAllAssets<Material>())
          {
            string shaderName = material.shader.name;
            Shader newShader = Shader.Find(shaderName);

            if (newShader != null)
            {
              material.shader = newShader;
            }
            else
              Debuger.LogWarning("Unable to refresh shader: " + shaderName + " in material " + material.name);
          }
        }
        catch (Exception e)
        {
          Debuger.Log("DealLoaded" + data.target);
          Debuger.LogException(e);  
          // Any exception while loading or assigning turns the result into a failure.
          success = false;
        }
      }
      if (data.resultEvent != null)
      {
        data.resultEvent.Invoke(success);
        // Listeners are removed after this single call, so each subscriber hears about this
        // request once.
        data.resultEvent.RemoveAllListeners();
      }
    }
  }
}
