using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step 5 of TutorialIndexA.
/// </summary>
public class TutoGetRewardPanel : TutoPanel
{
    public Button button;
    public Text getReward;

    const int TUTO_INDEX = 5;

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // Saves 5. CheckFinished needs 6 or more, so it passes only after a later step.
        SaveManager.mySaveData.SaveTutorial("TutorialIndexA", TUTO_INDEX);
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

    public static TutoGetRewardPanel Create()
    {
        return PopUpManager.AddPopUp<TutoGetRewardPanel>("Prefab/UI/Tuto/TutoGetRewardPanel", null);
    }
}
