/*
 * Plays one-shot or looping sound effects from pooled objects, one pool per sound path. Create
 * throttles repeats of a path, then either takes a parked player from that path's pool or
 * instantiates the prefab and loads the clip, and records the player as live. A live player
 * removes itself in FixedUpdate once playback ends or its duration runs out. Remove stops and
 * hides it, drops it from the live list and parks it back in its pool. Stop removes every live
 * player of one path.
 */
using UnityEngine;
using System.Collections.Generic;
using ValsaNor;

/// <summary>
/// EffectSoundShoot
/// 发射特效声音
/// </summary>
public class EffectSoundShoot : MonoBehaviour
{
    /// <summary>
    /// Parked players keyed by path; Create adds the key before any player of that path exists, so
    /// Recycle finds it.
    /// </summary>
    private static Dictionary<string, List<EffectSoundShoot>> cacheDict = new Dictionary<string, List<EffectSoundShoot>>();
    /// <summary>
    /// Time of the last accepted Create for each path.
    /// </summary>
    private static Dictionary<string, float> shootTimeDict = new Dictionary<string, float>();
    private static List<EffectSoundShoot> existList = new List<EffectSoundShoot>();
    /// <summary>
    /// Seconds after Play before FixedUpdate removes the player; float.MaxValue lets it run until
    /// the clip stops.
    /// </summary>
    public float duration = float.MaxValue;
    private string path;
    AudioSource audioSource;

    float startTime = 0;
    bool isStartPlay = false;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public float volume
    {
        get { return audioSource.volume; }
        set { audioSource.volume = value; }
    }

    public void Play()
    {
        isStartPlay = true;
        audioSource.Play();
        startTime = GameTime.time;
    }

    private void FixedUpdate()
    {
        // Nothing is checked until Play has run, which for an asset bundle load happens only in
        // the load callback.
        if (!isStartPlay)
            return;

        if (audioSource == null || !audioSource.isPlaying || GameTime.time - startTime >= duration)
            Remove();
    }

    public void Remove()
    {
        audioSource.Stop();
        gameObject.SetActive(false);
        isStartPlay = false;

        existList.Remove(this);
        Recycle(this);
    }

    public static EffectSoundShoot Create(string path, float volume, GameObject prefab, Vector3 pos, float duration = float.MaxValue, bool loop = false)
    {
        // A volume of exactly 0 plays nothing and returns null.
        if (volume.Equals(0))
            return null;

        float lastShootTime;
        if (!shootTimeDict.TryGetValue(path, out lastShootTime))
        {
            shootTimeDict.Add(path, GameTime.time);
        }
        else
        {
            // Requests for one path under 0.1 s apart are dropped: a play at 10.00 blocks one at
            // 10.05, while one at 10.12 plays and moves the stamp to 10.12. Dropped calls leave
            // the stamp unchanged.
            if (GameTime.time - lastShootTime < 0.1f)
                return null;
            else
                shootTimeDict[path] = GameTime.time;
        }

        List<EffectSoundShoot> cache;
        if (!cacheDict.TryGetValue(path, out cache))
        {
            cache = new List<EffectSoundShoot>();
            cacheDict.Add(path, cache);
        }

        EffectSoundShoot shoot;
        // A pooled player is reused with the clip already loaded; this call's volume, blend,
        // duration, loop and position are set again here.
        if (cache.Count > 0)
        {
            shoot = cache[0];
            shoot.gameObject.SetActive(true);
            shoot.audioSource.volume = volume;
            // Position (0,0,0) gives a 2D sound with spatial blend 0; any other position makes it
            // fully 3D.
            shoot.audioSource.spatialBlend = pos.Equals(Vector3.zero) ? 0 : 1;
            shoot.duration = duration;
            shoot.audioSource.loop = loop;
            shoot.transform.position = pos;
            shoot.Play();
            cache.RemoveAt(0);

            existList.Add(shoot);

            return shoot;
        }

        GameObject go = UnityEngine.Object.Instantiate(prefab);
        shoot = go.GetComponent<EffectSoundShoot>();

        shoot.audioSource.volume = volume;
        shoot.audioSource.spatialBlend = pos.Equals(Vector3.zero) ? 0 : 1;

        if (GameConfig.IsUseAssetbundle())
            AssetBundleManager.LoadAudio("audio/" + path.ToLower(), path, shoot.audioSource).AddListener((bool success) =>
           {
               shoot.Play();
           });
        else
        {
            shoot.audioSource.clip = Resources.Load<AudioClip>("Audio/" + path);
            shoot.Play();
        }

        shoot.duration = duration;
        shoot.path = path;
        shoot.transform.position = pos;
        shoot.audioSource.loop = loop;

        existList.Add(shoot);

        return shoot;
    }

    public static void Stop(string path)
    {
        // Walks backwards because Remove deletes the entry from existList.
        for (int i = existList.Count - 1; i >= 0; i--)
        {
            EffectSoundShoot soundShoot = existList[i];
            if (soundShoot.path.Equals(path))
            {
                soundShoot.Remove();
            }
        }
    }
    public static void Recycle(EffectSoundShoot shoot)
    {
        List<EffectSoundShoot> cache;
        if (cacheDict.TryGetValue(shoot.path, out cache))
        {
            cache.Add(shoot);
        }
    }
}
