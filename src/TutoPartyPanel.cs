/*
 * Tutorial popup whose progress lives under the save key "TutorialIndexPlazaRoom". Closing it
 * stores 2, and CheckFinished is true once the stored value exceeds 1, so it reports finished
 * after the panel has closed once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoPartyPanel : TutoPanel
{
    public Button button;

    public Text dialogTxt;

    const int TUTO_INDEX = 1;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        SaveManager.mySaveData.SaveTutorial("TutorialIndexPlazaRoom", TUTO_INDEX + 1);
        // Removes handlers that the opener attached to the button.
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("TutorialIndexPlazaRoom");
        Debug.LogError(index);
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    public static TutoPartyPanel Create()
    {
        return PopUpManager.AddPopUp<TutoPartyPanel>("Prefab/UI/Tuto/TutoPartyPanel");
    }
}
