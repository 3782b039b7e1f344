/*
 * Tutorial step 10 on the TutorialIndexA track. Closing the panel saves 10 there and removes the
 * button's listeners. CheckFinished reports the step as finished only when the stored value is
 * above 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoChooseControlPanel : TutoPanel
{
    public Button button;
    public Text levelTxt;

    const int TUTO_INDEX = 10;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 10 does not pass the > 10 check by itself; a higher value must be saved for
        // CheckFinished to return true.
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

    public static TutoChooseControlPanel Create()
    {
        return PopUpManager.AddPopUp<TutoChooseControlPanel>("Prefab/UI/Tuto/TutoChooseControlPanel", null);
    }
}
