/*
 * Tutorial step 1 on the FashionShowTutorialIndex track. Closing the panel saves 1 and removes the
 * button's listeners. CheckFinished returns true only when the stored value is above 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoDressShowInsidePanel : TutoPanel
{
    public Button button;
    public Text dialogTxt;

    const int TUTO_INDEX = 1;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 1 fails the > 1 check, so this close alone leaves CheckFinished false.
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

    public static TutoDressShowInsidePanel Create()
    {
        return PopUpManager.AddPopUp<TutoDressShowInsidePanel>("Prefab/UI/Tuto/TutoDressShowInsidePanel", null);

    }
}
