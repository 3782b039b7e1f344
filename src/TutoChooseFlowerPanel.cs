/*
 * Tutorial step 7 on the TutorialIndexA track. Closing the panel saves 7 and removes the button's
 * listeners, and CheckFinished returns true only for a stored value above 7.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoChooseFlowerPanel : TutoPanel
{
    public Button button;

    const int TUTO_INDEX = 7;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 7 fails the > 7 check; CheckFinished turns true only after a higher value is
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

    public static TutoChooseFlowerPanel Create()
    {
        return PopUpManager.AddPopUp<TutoChooseFlowerPanel>("Prefab/UI/Tuto/TutoChooseFlowerPanel", null);
    }
}
