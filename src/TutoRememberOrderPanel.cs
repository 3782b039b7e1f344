/*
 * Tutorial popup tracked under "TutorialIndexB". Closing stores 2 and CheckFinished is true above
 * 1, so it reads as finished after one close.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoRememberOrderPanel : TutoPanel
{
    public Button button;

    public Transform mask;

    public Text dialogTxt;

    const int TUTO_INDEX = 1;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        SaveManager.mySaveData.SaveTutorial("TutorialIndexB", TUTO_INDEX + 1);
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("TutorialIndexB");
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places the mask and the button at the given world position so the highlight and the
    /// clickable spot sit on the same target.
    /// </summary>
    public static TutoRememberOrderPanel Create(Vector3 pos)
    {
        TutoRememberOrderPanel panel = PopUpManager.AddPopUp<TutoRememberOrderPanel>("Prefab/UI/Tuto/TutoRememberOrderPanel");
        panel.mask.transform.position = pos;
        panel.button.transform.position = pos;
        return panel;
    }
}
