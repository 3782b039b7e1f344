/*
 * Tutorial popup tracked under "FindMissingMinigameTutorialIndex". Closing stores 2 and
 * CheckFinished is true above 1, so it reads as finished after one close.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoRememberLostPanel : TutoPanel
{
    public Button button;

    public Transform mask;

    public Text dialogTxt;

    const int TUTO_INDEX = 1;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        SaveManager.mySaveData.SaveTutorial("FindMissingMinigameTutorialIndex", TUTO_INDEX + 1);
        button.onClick.RemoveAllListeners();
    }

    public static bool CheckFinished()
    {
        int index = SaveManager.mySaveData.LoadTutorial("FindMissingMinigameTutorialIndex");
        Debug.LogError(index);
        if (index > TUTO_INDEX)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves both the mask and the button to the given world position so the highlight and the
    /// clickable spot sit on the same target.
    /// </summary>
    public static TutoRememberLostPanel Create(Vector3 pos)
    {
        TutoRememberLostPanel panel = PopUpManager.AddPopUp<TutoRememberLostPanel>("Prefab/UI/Tuto/TutoRememberLostPanel");
        panel.mask.position = pos;
        panel.button.transform.position = pos;
        return panel;
    }
}
