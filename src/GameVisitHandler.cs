/*
 * Shows another player's garden after a black-mask transition, recycling the current garden if
 * there is one.
 */
using UnityEngine;

public class GameVisitHandler : GameHandler
{
    MainPanel panel;
    Garden garden;

    public override void Begin()
    {
        if (MainPanel.instance != null)
        {
            MainPanel.instance.Close();
        }

        BlackMask.Play(OnBeginScreenMasked);
    }

    void OnBeginScreenMasked()
    {
        if (Garden.instance != null)
        {
            Garden.instance.Recycle();
        }
        // A preset targetData wins; otherwise the first queued visit is taken off visitDatas and
        // made the target. With neither, the garden and panel are still created, but the state
        // switches to VisitToGarden.
        VisitData data = null;
        if (VisitManager.targetData != null)
        {
            data = VisitManager.targetData;
        }
        else if (VisitManager.visitDatas.Count > 0)
        {
            data = VisitManager.visitDatas[0];
            VisitManager.targetData = data;
            VisitManager.visitDatas.Remove(data);
        }
        garden = Garden.Create();
        panel = MainPanel.Create();
        if (data != null)
        {
            garden.InitializeVisit(data);
            panel.ShowVisit(data);
        }
        else
        {
            //没目标，回家
            parentController.SetState(GameController.GameState.VisitToGarden);
        }

    }
    public override void End()
    {
        // Clearing the target makes the next visit take the next queued entry.
        VisitManager.targetData = null;
    }
}
