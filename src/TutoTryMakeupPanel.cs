/*
 * Tutorial popup tracked under "ChangeMouseTutorial". Closing stores 2 and CheckFinished is true
 * above 1, so it reads as finished after the panel has closed once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoTryMakeupPanel : TutoPanel
{
    public Button button;

    public Text dialogTxt;

    const int TUTO_INDEX = 1;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        SaveManager.mySaveData.SaveTutorial("ChangeMouseTutorial", TUTO_INDEX + 1);
        // Removes handlers that the opener attached to the button.
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("ChangeMouseTutorial");
        Debug.LogError(index);
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    public static TutoTryMakeupPanel Create()
    {
        return PopUpManager.AddPopUp<TutoTryMakeupPanel>("Prefab/UI/Tuto/TutoTryMakeupPanel");
    }
}
