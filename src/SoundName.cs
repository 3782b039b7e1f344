/*
 * String keys for sound clips, passed to SoundManager and the background player instead of
 * literals. Most values equal their constant names; the three Theme constants map to the BG0 to
 * BG2 clips that ThemeSoundManager rotates through.
 */
using UnityEngine;

public class SoundName
{
    public const string BtnClip = "BtnClip";
    public const string BubbleClip = "BubbleClip";
    public const string CloseClip = "CloseClip";
    public const string CurrentClip = "CurrentClip";
    public const string DropClip = "DropClip";
    public const string ErrorClip = "ErrorClip";
    public const string FlowerClip = "FlowerClip";
    public const string Logo = "Logo";
    public const string MiniEndClip = "MiniEndClip";
    public const string MiniGame = "MiniGame";
    public const string PartyTheme = "PartyTheme";
    public const string SkillClip = "SkillClip";
    public const string StarClip = "StarClip";
    public const string Theme0 = "BG0";
    public const string Theme1 = "BG1";
    public const string Theme2 = "BG2";
}
