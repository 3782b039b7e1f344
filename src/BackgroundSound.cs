/*
 * Plays one background music track at a time on the AudioSource of its GameObject, and the object
 * survives scene loads. Play returns early when the requested path equals the current one, so
 * asking for the track already playing does not restart it. Clips come from an asset bundle, where
 * playback starts in the load callback, or from Resources under "Audio/".
 */
using UnityEngine;

public class BackgroundSound : MonoBehaviour
{
    public const float DEFAULT_VOLUME = 0.7f;
    private AudioSource audioSource;
    private string path = string.Empty;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Muted means the volume is exactly 0. Setting mute to false sets the volume to 1, not
    /// DEFAULT_VOLUME.
    /// </summary>
    public bool mute
    {
        get
        {
            return GetVolume().Equals(0);
        }
        set
        {
            SetVolume(value ? 0 : 1);
        }
    }

    public void SetVolume(float volume)
    {
        audioSource.volume = volume;
    }

    public float GetVolume()
    {
        return audioSource.volume;
    }

    public string GetSoundPath()
    {
        return path;
    }

    public void Play(string path, bool loop = true)
    {
        if (this.path.Equals(path))
        {
            return;
        }

        // The path is stored before loading starts, so a repeat request for the same track is
        // ignored even while its bundle is still loading.
        this.path = path;

        if (GameConfig.IsUseAssetbundle())
        {
            ValsaNor.AssetBundleManager.LoadAudio("audio/" + path.ToLower(), path, audioSource).AddListener((success) =>
            {
                audioSource.Play();
            });
        }
        else
        {
            audioSource.clip = Resources.Load<AudioClip>("Audio/" + path);
            audioSource.Play();     
        }
        audioSource.time = 0;
        audioSource.loop = loop;
    }

    public void Play(string path, float time, bool loop = true)
    {
        if (this.path.Equals(path))
        {
            return;
        }

        this.path = path;

        if (GameConfig.IsUseAssetbundle())
        {
            ValsaNor.AssetBundleManager.LoadAudio("audio/" + path.ToLower(), path, audioSource).AddListener((success) =>
            {
                // Playback resumes at the given time, in both branches.
                audioSource.time = time;
                audioSource.Play();
            });
        }
        else
        {
            audioSource.clip = Resources.Load<AudioClip>("Audio/" + path);
            audioSource.time = time;
            audioSource.Play();
        }
        audioSource.loop = loop;
    }

    public bool IsPlaying()
    {
        return audioSource.isPlaying;
    }
}
