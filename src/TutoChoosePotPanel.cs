/*
 * Tutorial step 4 on the TutorialIndexA track, with manure, pot and shovel buttons. Closing the
 * panel saves 4 and clears all three buttons' listeners. CheckFinished returns true only for a
 * stored value above 4.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoChoosePotPanel : TutoPanel
{
    public Button manureButton;
    public Button potButton;
    public Button shovelButton;

    /// <summary>
    /// Private and not serialized by Unity, so it is set only through the mask property.
    /// </summary>
    GameObject _mask;

    const int TUTO_INDEX = 4;


    public GameObject mask { get { return _mask; } set { _mask = value; } }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // A stored 4 fails the > 4 check, so this close alone leaves CheckFinished false.
        SaveManager.mySaveData.SaveTutorial("TutorialIndexA", TUTO_INDEX);
        manureButton.onClick.RemoveAllListeners();
        potButton.onClick.RemoveAllListeners();
        shovelButton.onClick.RemoveAllListeners();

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

    public static TutoChoosePotPanel Create()
    {
        return PopUpManager.AddPopUp<TutoChoosePotPanel>("Prefab/UI/Tuto/TutoChoosePotPanel", null);
    }
}
