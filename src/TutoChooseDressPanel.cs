/*
 * Tutorial step 1 on the TutorialIndexD track. Closing the panel saves a value and removes the
 * button's listeners, and CheckFinished returns true for any stored value above 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoChooseDressPanel : TutoPanel
{
    public Button button;
    public Text dialog;

    const int TUTO_INDEX = 1;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // Saves 2, which is above 1, so once this panel closes CheckFinished returns true.
        SaveManager.mySaveData.SaveTutorial("TutorialIndexD", TUTO_INDEX+1);
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("TutorialIndexD");
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    public static TutoChooseDressPanel Create()
    {
        return PopUpManager.AddPopUp<TutoChooseDressPanel>("Prefab/UI/Tuto/TutoChooseDressPanel", null);
    }
}
