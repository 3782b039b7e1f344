/*
 * Joins a party room and shows the party scene. Begin subscribes to room join results and incoming
 * messages and then starts the PartyController. A successful join masks the screen and swaps the
 * garden for the party background and panel. A failed join or a ConnectError message shows an
 * alert; closing it masks the screen and returns to the garden.
 */
using UnityEngine;
using ValsaNor;

public class GamePartyHandler : GameHandler
{
    PartyPanel panel;
    PartyBackground background;

    public override void Begin()
    {
        MainPanel.instance.Close();
        PartyController partyController = PartyController.GetInstance();
        partyController.RoomJoined.AddListener(OnRoomJoined);
        partyController.RoomJoinFailed.AddListener(OnRoomJoinFailed);
        partyController.Start();
        MessageManager.GetInstance().MessageGot.AddListener(OnMessageGot);

        SoundManager.PlayBg("PartyTheme");
    }

    void OnRoomJoined()
    {
        BlackMask.Play(OnBeginScreenMasked);
    }
    void OnRoomJoinFailed()
    {
        AlertPanel.Show(Language.GetStr("UI", "JoinRoomFailed"), AlertPanel.BTN_OK, OnAlertClose);
    }
    void OnMessageGot(CommandReceive cmd, Message msg)
    {
        if (cmd == CommandReceive.ConnectError)
        {
            AlertPanel.Show(Language.GetStr("UI", "JoinRoomFailed"), AlertPanel.BTN_OK, OnAlertClose);
        }
    }

    void OnAlertClose(AlertCloseEvent evt)
    {
        BackToGarden();
    }

    void BackToGarden()
    {
        BlackMask.Play(OnEndScreenMasked);
    }

    void OnBeginScreenMasked()
    {
        Garden.instance.Recycle();
        background = PartyBackground.Create();
        panel = PartyPanel.Create();
        // The quit button skips the black mask and tears down and leaves immediately.
        panel.quitBtn.onClick.AddListener(OnEndScreenMasked);
    }
    /// <summary>
    /// Fields are nulled after closing, so the End that SetState triggers below does not close them
    /// twice.
    /// </summary>
    void OnEndScreenMasked()
    {
        if (background != null)
        {
            background.Close();
            background = null;
        }
        if (panel != null)
        {
            panel.quitBtn.onClick.RemoveListener(OnEndScreenMasked);
            panel.Close();
            panel = null;
        }
        parentController.SetState(GameController.GameState.Garden);
    }

    public override void End()
    {
        if (background != null)
        {
            background.Close();
            background = null;
        }
        if (panel != null)
        {
            panel.quitBtn.onClick.RemoveListener(OnEndScreenMasked);
            panel.Close();
            panel = null;
        }
        // End runs on every exit, so the leave message, the unsubscribing and the controller reset
        // happen whether the player quit or the join failed.
        MessageManager.GetInstance().SendLeave();
        MessageManager.GetInstance().MessageGot.RemoveListener(OnMessageGot);
        PartyController partyController = PartyController.GetInstance();
        partyController.RoomJoined.RemoveListener(OnRoomJoined);
        partyController.RoomJoinFailed.RemoveListener(OnRoomJoinFailed);
        partyController.Reset();
        ThemeSoundManager.GetInstance().Play();
    }
}
