/*
 * Tutorial step 9 on the TutorialIndexA track. Closing the panel saves 9 and removes the button's
 * listeners, and CheckFinished returns true only for a stored value above 9.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoClosePanel : TutoPanel
{
    public Button button;

    const int TUTO_INDEX = 9;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 9 fails the > 9 check, so CheckFinished stays false after this close alone.
        SaveManager.mySaveData.SaveTutorial("TutorialIndexA", TUTO_INDEX);
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index=SaveManager.mySaveData.LoadTutorial("TutorialIndexA");
        Debug.LogError(index);
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    public static TutoClosePanel Create()
    {
        return PopUpManager.AddPopUp<TutoClosePanel>("Prefab/UI/Tuto/TutoClosePanel", null);
    }
}
