/*
 * Asks the player to confirm leaving a minigame. It reuses the LeaveMinigamePanel prefab but hides
 * the stars, score and award button, and shows fixed reward text and a flower. Quit and Cancel
 * both close the panel before running their callbacks. The listeners added in Show are removed in
 * OnPanelClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class QuitMinigamePanel : LeaveMinigamePanel
{
    public System.Action onClickCancel;
    public System.Action onClickConfirm;

    // Method
    public void Show(MinigameResult minigameResult)
    {
        Show();

        starContainer.gameObject.SetActive(false);

        scoreLayout.gameObject.SetActive(false);

        getAwardBtn.gameObject.SetActive(false);

        currentLayout.gameObject.SetActive(true);
        flowerLayout.gameObject.SetActive(true);

        quitBtn.gameObject.SetActive(true);
        cancelBtn.gameObject.SetActive(true);

        titleTxt.text = Language.GetStr("UI", "Da_Tit0");
        tipTxt.text = Language.GetStr("UI", "Da_Lab");
        quitTxt.text = Language.GetStr("UI", "Da_QuitLab");
        cancelTxt.text = Language.GetStr("UI", "Da_CancelLab");

        // Fixed text that does not come from the result.
        goldTxt.text = "1000+";
        diamondTxt.text = "100+";

        // Uses the result's award flower if there is one, and otherwise a random configured
        // flower.
        var shownFlowerId = minigameResult.HasAwardFlower() ? minigameResult.awardFlowerId : ConfigHelper.GetManager<FlowerManager>().GetRandomData().id;
        flowerTxt.text = FlowerUtil.GetName(shownFlowerId);

        // Each Show adds a new tile under the anchor.
        var minigameBox = MinigameBox.Create(minigameBoxAnchor);
        minigameBox.data = shownFlowerId;

        // Rebuilds the layout right away so the row fits the new name and tile.
        LayoutRebuilder.ForceRebuildLayoutImmediate(flowerLayout);
        quitBtn.onClick.AddListener(OnClickQuit);
        cancelBtn.onClick.AddListener(OnClickCancel);
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();

        quitBtn.onClick.RemoveListener(OnClickQuit);
        cancelBtn.onClick.RemoveListener(OnClickCancel);
    }

    public static QuitMinigamePanel Create()
    {
        return ResourceManager.Instantiate<QuitMinigamePanel>("Prefab/UI/Minigame", "LeaveMinigamePanel", MainCanvas.GetMiddle());
    }

    public void OnClickQuit()
    {
        Close();
        if (onClickConfirm != null)
            onClickConfirm();
    }

    public void OnClickCancel()
    {
        Close();
        if (onClickCancel != null)
            onClickCancel();
    }
}
