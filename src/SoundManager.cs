/*
 * Lazily created singleton that instantiates a background music object and an effect object from
 * Resources on first use. Every static method goes through GetInstatnce, so the first call of any
 * of them loads both prefabs and later calls reuse them.
 */
using UnityEngine;

public class SoundManager
{
    private BackgroundSound _bgSound;
    private EffectSound _effectSound;

    static SoundManager instance;

    public SoundManager()
    {
        // A missing prefab makes the as-cast yield null, and GetComponent then throws, so both
        // must exist under Resources/Sounds with the named components.
        _bgSound = (UnityEngine.Object.Instantiate(Resources.Load("Sounds/BackgroundSound")) as GameObject).GetComponent<BackgroundSound>();
        _effectSound = (UnityEngine.Object.Instantiate(Resources.Load("Sounds/EffectSound")) as GameObject).GetComponent<EffectSound>();
    }

    public BackgroundSound bgSound => _bgSound;

    public EffectSound effectSound => _effectSound;

    public static SoundManager GetInstatnce()
    {
        if (instance == null)
        {
            instance = new SoundManager();
        }
        return instance;
    }

    public static void PlayBg(string name)
    {
        GetInstatnce().bgSound.Play(name, true);
    }

    public static void PlayBg(string name, float time)
    {
        GetInstatnce().bgSound.Play(name, time, true);
    }

    public static EffectSoundShoot PlayEffect(string name, float volume = 1)
    {
        // float.MaxValue is the same no-limit duration EffectSoundShoot uses by default.
        return GetInstatnce().effectSound.Play(name, volume, float.MaxValue);
    }

    public static EffectSoundShoot PlayEffect(string name, Vector3 pos, float volume = 1)
    {
        return GetInstatnce().effectSound.Play(name, pos, volume, float.MaxValue);
    }

    public static EffectSoundShoot LoopEffect(string name, float volume = 1)
    {
        return GetInstatnce().effectSound.Loop(name, volume, float.MaxValue);
    }

    public static void StopEffect(string name)
    {
        GetInstatnce().effectSound.Stop(name);
    }
}
