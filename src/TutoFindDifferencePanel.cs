/*
 * Tutorial step 1 on the TutorialIndexE track. Create places the mask and the button at a given
 * world position. Closing the panel saves progress and removes the button's listeners, and
 * CheckFinished returns true for a stored value above 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoFindDifferencePanel : TutoPanel
{
    public Button button;
    public Transform mask;
    public Text dialogTxt;
    const int TUTO_INDEX = 1;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();

        // Saves 2, which is above 1, so once this panel closes CheckFinished returns true.
        SaveManager.mySaveData.SaveTutorial("TutorialIndexE", TUTO_INDEX + 1);
        button.onClick.RemoveAllListeners();

    }
    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("TutorialIndexE");
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    public static TutoFindDifferencePanel Create(Vector3 pos)
    {
        TutoFindDifferencePanel panel = PopUpManager.AddPopUp<TutoFindDifferencePanel>("Prefab/UI/Tuto/TutoFindDifferencePanel", null);
        // The mask and the button share the given position, so the button sits at the spot the
        // mask marks.
        panel.mask.position = pos;
        panel.button.transform.position = pos;

        return panel;
    }
}
