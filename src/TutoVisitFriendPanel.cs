/*
 * Tutorial popup tracked under "TutorialIndexC". Closing stores 2 and CheckFinished is true above
 * 1, so it reads as finished after the panel has closed once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoVisitFriendPanel : TutoPanel
{
    public Button button;

    public Text priceTxt;

    const int TUTO_INDEX = 1;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        SaveManager.mySaveData.SaveTutorial("TutorialIndexC", TUTO_INDEX + 1);
        // Removes handlers that the opener attached to the button.
        button.onClick.RemoveAllListeners();
    }

    public static TutoVisitFriendPanel Create()
    {
        return PopUpManager.AddPopUp<TutoVisitFriendPanel>("Prefab/UI/Tuto/TutoVisitFriendPanel");
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("TutorialIndexC");
        if(index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }
}
