/*
 * Tutorial step 3 on the FashionShowTutorialIndex track. Awake fills the share label with
 * localized text. Closing the panel saves 3 and removes the button's listeners, and CheckFinished
 * returns true only for a stored value above 3.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutoDressSharePanel : TutoPanel
{
    public Button button;
    public Text dialogTxt;
    public Text shareTxt;

    const int TUTO_INDEX = 3;

    void Awake()
    {
        shareTxt.text = ValsaNor.Language.GetStr("UI", "Pi_Share");
    }


    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 3 fails the > 3 check, so CheckFinished stays false until a higher value is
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

    public static TutoDressSharePanel Create()
    {
        return PopUpManager.AddPopUp<TutoDressSharePanel>("Prefab/UI/Tuto/TutoDressSharePanel", null);
    }
}
