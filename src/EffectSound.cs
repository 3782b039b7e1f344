/*
 * Front end for one-shot and looping sound effects that survives scene loads. Each call creates an
 * EffectSoundShoot from the prefab and passes it the requested volume scaled by the master volume
 * stored here.
 */
using UnityEngine;

public class EffectSound : MonoBehaviour
{
    public GameObject effectSoundShotPrefab;
    /// <summary>
    /// Master volume that is multiplied into each new shot's volume, so a shot asked for at 0.8
    /// with a master volume of 0.5 gets 0.4.
    /// </summary>
    private float volume = 1.0f;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public EffectSoundShoot Play(string path, float volume = 1.0f, float duration = float.MaxValue)
    {
        return EffectSoundShoot.Create(path, volume * GetVolume(), effectSoundShotPrefab, Vector3.zero, duration, false);
    }

    public EffectSoundShoot Play(string path, Vector3 pos, float volume = 1.0f, float duration = float.MaxValue)
    {
        return EffectSoundShoot.Create(path, volume * GetVolume(), effectSoundShotPrefab, pos, duration, false);
    }

    public EffectSoundShoot Loop(string path, float volume = 1.0f, float duration = float.MaxValue)
    {
        return EffectSoundShoot.Create(path, volume * GetVolume(), effectSoundShotPrefab, Vector3.zero, duration, true);
    }

    public void Stop(string path)
    {
        EffectSoundShoot.Stop(path);
    }

    /// <summary>
    /// Muted means the master volume is 0. Unmuting sets it back to 1.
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
        this.volume = volume;
    }

    public float GetVolume()
    {
        return volume;
    }
}
