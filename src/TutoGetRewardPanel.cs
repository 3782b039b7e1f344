/*
 * Tutorial step 5 on the TutorialIndexA track. Closing the panel saves progress and removes the
 * button's listeners. CheckFinished compares the stored TutorialIndexA value against 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoGetRewardPanel : TutoPanel
{
    public Button button;
    public Text getReward;

    const int TUTO_INDEX = 5;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // Saves 6, which is above 5, so closing this panel finishes the step.
        SaveManager.mySaveData.SaveTutorial("TutorialIndexA", TUTO_INDEX + 1);
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("TutorialIndexA");
        Debug.LogError(index);
        // True for any stored value above 5, including the 6 that OnPanelClosed saves.
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    public static TutoGetRewardPanel Create()
    {
        return PopUpManager.AddPopUp<TutoGetRewardPanel>("Prefab/UI/Tuto/TutoGetRewardPanel", null);
    }
}
