/*
 * Closes the main panel and, once the screen is masked, recycles the visited garden and re-enters
 * Garden.
 */
using UnityEngine;

public class GameVisitToGardenHandler : GameHandler
{
    public override void Begin()
    {
        MainPanel.instance.Close();
        BlackMask.Play(OnBeginScreenMasked);
    }

    void OnBeginScreenMasked()
    {
        Garden.instance.Recycle();
        parentController.SetState(GameController.GameState.Garden);
    }
}
