/*
 * Rotates background music among three theme clips. A timer set up in Start calls CheckReplay.
 * Once the current theme is seen stopped, CheckReplay calls Play to pick a new one more than 15
 * seconds later.
 */
using UnityEngine;

public class ThemeSoundManager : MonoBehaviour
{

    private string[] clips = new string[] {
        SoundName.Theme0,SoundName.Theme1, SoundName.Theme2,
    };

    /// <summary>
    /// Empty until the first Play, so the first random pick always plays.
    /// </summary>
    private string soundName = string.Empty;

    static ThemeSoundManager instance;

    void Start()
    {
        Timer.Add(gameObject, CheckReplay, 1);
    }

    public void Play()
    {
        int id = Random.Range(0, clips.Length);

        // Picking the current clip does nothing and leaves lastStopTime set, so CheckReplay
        // retries on its next call until a different clip comes up.
        if (soundName.Equals(clips[id]))
            return;

        soundName = clips[id];
        SoundManager.GetInstatnce().bgSound.Play(soundName, false);

        lastStopTime = 0;
    }

    float lastStopTime = 0;

    void CheckReplay()
    {
        // 0 means no stop noticed yet; a stop seen at 100 s triggers Play on the first check after
        // 115 s.
        if (lastStopTime.Equals(0))
        {
            if (soundName.Equals(SoundManager.GetInstatnce().bgSound.GetSoundPath()) && !SoundManager.GetInstatnce().bgSound.IsPlaying())
                lastStopTime = ValsaNor.GameTime.time;
        }
        else if (ValsaNor.GameTime.time - lastStopTime > 15f)
        {
            Play();
        }
    }

    public static ThemeSoundManager GetInstance()
    {
        if (instance == null)
            instance = new GameObject("ThemeSoundManager").AddComponent<ThemeSoundManager>();

        return instance;
    }
}
