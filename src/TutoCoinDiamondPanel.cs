/*
 * Tutorial pop-up for step 14 of the TutorialIndexA track. It shows a message beside the player's
 * coin and diamond totals, and it derives from PopUpPanel rather than TutoPanel. Closing it saves
 * progress and removes the button's listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoCoinDiamondPanel : PopUpPanel
{
    public Button button;
    public Text dialogTxt;
    public Text coinTxt;
    public Text diamondTxt;

    const int TUTO_INDEX = 14;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // Saves 15, which is above 14, so once this panel closes CheckFinished returns true.
        SaveManager.mySaveData.SaveTutorial("TutorialIndexA", TUTO_INDEX + 1);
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

    public static TutoCoinDiamondPanel Create(string text)
    {
        TutoCoinDiamondPanel panel = PopUpManager.AddPopUp<TutoCoinDiamondPanel>("Prefab/UI/Tuto/TutoCoinDiamondPanel", null);
        panel.dialogTxt.text = text;
        // The totals are read once, at creation, from Session.myUserData, so the panel does not
        // follow later changes.
        panel.coinTxt.text = UnitUtil.RoundToString(Session.myUserData.coin,1);
        panel.diamondTxt.text = UnitUtil.RoundToString(Session.myUserData.diamond, 1);

        return panel;
    }
}
