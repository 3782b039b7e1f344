/*
 * Tutorial step 4 on the FashionShowTutorialIndex track. Closing the panel saves 4 and removes the
 * button's listeners, and CheckFinished returns true only when the stored value exceeds 4.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutoDressRoomPanel : TutoPanel
{
    public Button button;
    public Text dialogTxt;

    const int TUTO_INDEX = 4;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 4 fails the > 4 check; CheckFinished turns true only after a higher value is
        // saved.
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

    public static TutoDressRoomPanel Create()
    {
        return PopUpManager.AddPopUp<TutoDressRoomPanel>("Prefab/UI/Tuto/TutoDressRoomPanel", null);

    }
}
