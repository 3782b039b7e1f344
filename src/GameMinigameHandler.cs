/*
 * Enters a minigame. Begin closes the main panel, creates the manager for the type chosen in
 * ChooseMinigamePanel and enters it, plays the minigame music, and resets the entry button
 * cooldown. The garden is recycled only once MinigamePanel reports it is shown. End unsubscribes,
 * resets the cooldown again and restores the theme music.
 */
using UnityEngine;

public class GameMinigameHandler : GameHandler
{
    MinigameManager minigameManager;
    public override void Begin()
    {
        MainPanel.instance.Close();

        MinigameType type = ChooseMinigamePanel.currentMinigameType;
        if (type == MinigameType.FindMatch)
        {
            minigameManager = FindMatchMinigameManager.Create();
        }
        else if (type == MinigameType.FindDifferent)
        {
            minigameManager = FindDifferentMinigameManager.Create();
        }
        else if (type == MinigameType.FindMissing)
        {
            minigameManager = FindMissingMinigameManager.Create();
        }
        else if (type == MinigameType.RememberOrder)
        {
            minigameManager = RememberOrderMinigameManager.Create();
        }

        minigameManager.Enter();

        MinigamePanel.instance.Shown.AddListener(OnPanelShown);
        SoundManager.PlayBg("MiniGame");

        EnterMinigameButton.ResetCD();
    }
    public override void End()
    {
        MinigamePanel.instance.Shown.RemoveListener(OnPanelShown);
        EnterMinigameButton.ResetCD();
        ThemeSoundManager.GetInstance().Play();
    }

    void OnPanelShown()
    {
        Garden.instance.Recycle();
    }
}
