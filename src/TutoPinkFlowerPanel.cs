/*
 * Tutorial popup on the shared "TutorialIndexA" key. Closing stores exactly 8, but CheckFinished
 * needs more than 8. It counts as finished only once a step stores a higher value, such as the 12
 * from TutoUnlockPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoPinkFlowerPanel : TutoPanel
{
    public Button button;

    const int TUTO_INDEX = 8;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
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

    public static TutoPinkFlowerPanel Create()
    {
        return PopUpManager.AddPopUp<TutoPinkFlowerPanel>("Prefab/UI/Tuto/TutoPinkFlowerPanel");
    }
}
