/*
 * Tutorial step 2 on the FashionShowTutorialIndex track. Closing the panel saves 2 and removes the
 * button's listeners. CheckFinished returns true only for a stored value above 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoDressMinePanel : TutoPanel
{
    public Button button;

    const int TUTO_INDEX = 2;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 2 fails the > 2 check, so this close alone leaves CheckFinished false.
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

    public static TutoDressMinePanel Create()
    {
        return PopUpManager.AddPopUp<TutoDressMinePanel>("Prefab/UI/Tuto/TutoDressMinePanel", null);
    }
}
