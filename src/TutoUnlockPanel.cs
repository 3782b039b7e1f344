/*
 * Tutorial popup on the shared "TutorialIndexA" key. Closing stores 12, the highest value any
 * panel here writes there, which passes the PlayGame, StartMiniGame and PinkFlower thresholds. Its
 * own check still needs a value above 12.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoUnlockPanel : TutoPanel
{
    public Button button;

    public Text txt;

    const int TUTO_INDEX = 12;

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

    public static TutoUnlockPanel Create()
    {
        return PopUpManager.AddPopUp<TutoUnlockPanel>("Prefab/UI/Tuto/TutoUnlockPanel");
    }
}
