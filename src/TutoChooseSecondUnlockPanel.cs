/*
 * Tutorial step 13 on the TutorialIndexA track. Closing the panel saves 13 and removes the
 * button's listeners, and CheckFinished returns true only when the stored value exceeds 13.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoChooseSecondUnlockPanel : TutoPanel
{
    public Button button;
    public Text number;
    public Text unlock;

    const int TUTO_INDEX = 13;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 13 fails the > 13 check; a higher saved value is needed for CheckFinished to
        // return true.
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

    public static TutoChooseSecondUnlockPanel Create()
    {
        return PopUpManager.AddPopUp<TutoChooseSecondUnlockPanel>("Prefab/UI/Tuto/TutoChooseSecondUnlockPanel", null);
    }
}
