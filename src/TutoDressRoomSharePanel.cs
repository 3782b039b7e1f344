/*
 * Tutorial step 5 on the FashionShowTutorialIndex track. Closing the panel saves progress and
 * removes the button's listeners, and CheckFinished returns true for any stored value above 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoDressRoomSharePanel : TutoPanel
{
    public Button button;
    public Text dialogTxt;

    const int TUTO_INDEX = 5;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // Saves 6, which is above 5, so once this panel closes CheckFinished returns true.
        SaveManager.mySaveData.SaveTutorial("FashionShowTutorialIndex", TUTO_INDEX + 1);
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

    public static TutoDressRoomSharePanel Create()
    {
        return PopUpManager.AddPopUp<TutoDressRoomSharePanel>("Prefab/UI/Tuto/TutoDressRoomSharePanel", null);
    }
}
