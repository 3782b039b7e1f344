/*
 * Shows the detail panel for composing a new dress show from an avatar. The text inputs and the
 * save and reset buttons are enabled, the rate values show placeholders, saving also sends an add
 * request with the stored title and content, and return simply closes.
 */
using UnityEngine;
/// <summary>
/// The panelto create the dress-show.
/// </summary>
public class DressShowDetailCreatePanel : DressShowDetailPanel
{

    public void Show(AvatarData avatarData)
    {
        this.avatarData = avatarData;
        Show();

        resetTextBtn.gameObject.SetActive(true);
        saveBtn.gameObject.SetActive(true);

        titleInputField.interactable = true;
        contentInputField.interactable = true;

        RefreshTotalValue();
    }
    public override void OnClickSave()
    {
        base.OnClickSave();
        ShowRequest.Add(originTitle, originContent, avatarData);
    }
    // Override
    public override void SetRateValue()
    {
        // A show being created has no ratings yet, so each rate displays a dash instead of a
        // number.
        cuteValueTxt.text = "--";
        graceValueTxt.text = "--";
        vividValueTxt.text = "--";
        simpleValueTxt.text = "--";
        gloryValueTxt.text = "--";
    }
    public static DressShowDetailCreatePanel Create()
    {
        return Create<DressShowDetailCreatePanel>();
    }
    public override void OnClickReturn()
    {
        Close();
    }
}
