/*
 * Closes the main panel, then under a black-mask transition recycles the garden and shows the
 * dress-room background and panel. End closes both, so the masked callback must have run first.
 */
using UnityEngine;

public class GameDressRoomHandler : GameHandler
{
    DressRoomPanel panel;
    DressRoomBackground background;

    public override void Begin()
    {
        MainPanel.instance.Close();
        BlackMask.Play(OnBeginScreenMasked);
    }

    public override void End()
    {
        background.Close();
        panel.Close();
    }

    void OnBeginScreenMasked()
    {
        Garden.instance.Recycle();
        background = DressRoomBackground.Create();
        background.Show();
        panel = DressRoomPanel.Create();
        panel.Show();
    }
}
