/*
 * Tutorial step 11 on the TutorialIndexA track. Closing the panel saves 11 and removes the
 * button's listeners. CheckFinished returns true only when the stored value is above 11.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoChooseUnlockPanel : TutoPanel
{
    public Button button;
    public Text number;
    public Text unlock;

    const int TUTO_INDEX = 11;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 11 fails the > 11 check; CheckFinished turns true only after a higher value is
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

    public static TutoChooseUnlockPanel Create()
    {
        return PopUpManager.AddPopUp<TutoChooseUnlockPanel>("Prefab/UI/Tuto/TutoChooseUnlockPanel", null);
    }
}
