/*
 * First step, index 0, on the FashionShowTutorialIndex track. Closing the panel saves 0 and
 * removes the button's listeners. CheckFinished returns true only for a stored value above 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoDressShowPanel : TutoPanel
{
    public Button button;
    public Text dialogTxt;

    const int TUTO_INDEX = 0;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 0 fails the > 0 check, so CheckFinished reads false after this close alone.
        SaveManager.mySaveData.SaveTutorial("FashionShowTutorialIndex", TUTO_INDEX);
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("FashionShowTutorialIndex");
        Debug.LogError(index);
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    public static TutoDressShowPanel Create()
    {
        return PopUpManager.AddPopUp<TutoDressShowPanel>("Prefab/UI/Tuto/TutoDressShowPanel", null);
    }
}
