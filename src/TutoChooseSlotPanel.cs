/*
 * Tutorial step 6 on the TutorialIndexA track. Closing the panel saves 6 and removes the button's
 * listeners, and CheckFinished returns true only for a stored value above 6.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoChooseSlotPanel : TutoPanel
{
    public Button button;

    const int TUTO_INDEX = 6;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 6 fails the > 6 check, so CheckFinished stays false until a higher value is
        // saved.
        SaveManager.mySaveData.SaveTutorial("TutorialIndexA", TUTO_INDEX);
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("TutorialIndexA");
        Debug.LogError(index);
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    public static TutoChooseSlotPanel Create()
    {
        return PopUpManager.AddPopUp<TutoChooseSlotPanel>("Prefab/UI/Tuto/TutoChooseSlotPanel", null);
    }
}
