/*
 * Tutorial popup on the shared "TutorialIndexA" key. Closing stores 2 while CheckFinished needs
 * more than 2, so finishing depends on a later step's value, for example 3 from
 * TutoStartMiniGamePanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoPlayGamePanel : TutoPanel
{
    public Button button;

    public Text txt;

    const int TUTO_INDEX = 2;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        SaveManager.mySaveData.SaveTutorial("TutorialIndexA", TUTO_INDEX);
        button.onClick.RemoveAllListeners();
    }

    public static TutoPlayGamePanel Create()
    {
        return PopUpManager.AddPopUp<TutoPlayGamePanel>("Prefab/UI/Tuto/TutoPlayGamePanel");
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
}
