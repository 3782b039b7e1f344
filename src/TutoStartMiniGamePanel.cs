/*
 * Tutorial popup on the shared "TutorialIndexA" key. Closing stores 3, which marks
 * TutoPlayGamePanel finished (3 > 2). This panel's own check needs more than 3, such as the 8
 * stored by TutoPinkFlowerPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoStartMiniGamePanel : TutoPanel
{
    public Button button;

    public Text start;

    const int TUTO_INDEX = 3;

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

    public static TutoStartMiniGamePanel Create()
    {
        return PopUpManager.AddPopUp<TutoStartMiniGamePanel>("Prefab/UI/Tuto/TutoStartMiniGamePanel");
    }
}
