/*
 * Shows an existing dress show's details and switches between a view mode and an edit mode. Show
 * copies the detail data's title, content and praise count into the fields, then starts in view
 * mode. The edit-avatar button enters edit mode; saving or returning leaves it, and returning
 * outside edit mode closes the panel.
 */
using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// The panel to edit the dress-show data.
/// </summary>
public class DressShowDetailEditPanel : DressShowDetailPanel
{

    /// <summary>
    /// True while the edit buttons are visible and the input fields are interactable; OnClickReturn
    /// checks it to choose between leaving edit mode and closing.
    /// </summary>
    public bool isEditMode;

    public void Show(DressShowDetailData detailData)
    {
        this.detailData = detailData;
        avatarData = detailData.avatarData;
        Show();

        originTitle = detailData.title;
        originContent = detailData.content;

        // Called before the fields are filled so the panel opens read-only, with the praise,
        // comment and share buttons showing.
        ExitEditMode();
       
        titleInputField.text = originTitle;
        contentInputField.text = originContent;
        praiseTxt.text = detailData.praise.ToString();

        RefreshTotalCost();

        // Added on each Show and removed in OnPanelClosed, so reopening the panel does not stack
        // listeners.
        editAvatarBtn.onClick.AddListener(OnClickEditAvatar);
    }
    public override void OnPanelClosed()
    {
        base.OnPanelClosed();

        editAvatarBtn.onClick.RemoveListener(OnClickEditAvatar);
    }
    public static DressShowDetailEditPanel Create()
    {
        return Create<DressShowDetailEditPanel>();
    }
    public override void OnClickReturn()
    {
        if(isEditMode)
        {
            ExitEditMode();
        }
        else
        {
            Close();
        }
    }
    public void OnClickEditAvatar()
    {
        EnterEditMode();
    }
    public override void OnClickSave()
    {
        base.OnClickSave();

        ExitEditMode();
    }

    public void EnterEditMode()
    {
        isEditMode = true;

        praiseBtn.gameObject.SetActive(false);
        commentBtn.gameObject.SetActive(false);
        shareBtn.gameObject.SetActive(false);
        editAvatarBtn.gameObject.SetActive(false);

        deleteBtn.gameObject.SetActive(true);
        resetTextBtn.gameObject.SetActive(true);
        saveBtn.gameObject.SetActive(true);

        titleEditBtn.gameObject.SetActive(true);
        contentEditBtn.gameObject.SetActive(true);

        titleInputField.interactable = true;
        contentInputField.interactable = true;
    }
    public void ExitEditMode()
    {
        isEditMode = false;

       
        praiseBtn.gameObject.SetActive(true);
        commentBtn.gameObject.SetActive(true);
        shareBtn.gameObject.SetActive(true);
        editAvatarBtn.gameObject.SetActive(true);

        deleteBtn.gameObject.SetActive(false);
        resetTextBtn.gameObject.SetActive(false);
        saveBtn.gameObject.SetActive(false);

        titleEditBtn.gameObject.SetActive(false);
        contentEditBtn.gameObject.SetActive(false);

        titleInputField.interactable = false;
        contentInputField.interactable = false;
        

    }
}
