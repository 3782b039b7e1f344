/*
 * A pop-up panel with two pages: the player's friends and the players asking to become friends.
 * Awake localizes the labels and connects each ListView to a count delegate and an item delegate
 * over friendDatas or applicantDatas. It also subscribes to the Updated events of the friend and
 * applicant managers. OnPanelShown asks both managers for fresh data, and each Updated handler
 * replaces its list and reloads its view. The applicant toggle chooses which page is visible and
 * whether the shared bottom button adds a friend or accepts every applicant. OnWillClose removes
 * the button listeners and the manager subscriptions.
 */
using ValsaNor;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendPanel : PopUpPanel
{
    public Text titleText;
    public Text friendnameText;
    public Text onlineText;
    public Image newMessageflag;
    public Text newmessageText;
    public Text addfriendText;
    public Text closeText;
    public Text friendamountText;
    public Toggle applicantToggle;
    public Text applicanttitleText;
    public Button addfriendBtn;
    public Button closeBtn;

    public GameObject FriendScrollRect;
    public Text sendmessagetext;
    public Text deletetext;

    public GameObject ApplicantScrollRect;
    public Text accepttext;
    public Text refusetext;

    public ListView friendlistView;
    public ListView applicantlistView;
    /// <summary>
    /// On every update this list is replaced with the list the manager returns. The list view reads
    /// both its count and its rows from this field, so a row position indexes straight into it.
    /// </summary>
    public List<FriendData> friendDatas = new List<FriendData>();
    public List<FriendData> applicantDatas = new List<FriendData>();
    private void Awake()
    {
        titleText.text = Language.GetStr("UI", "AF_PanelTitle");
        friendnameText.text = Language.GetStr("UI", "AF_NicknameTitle");
        onlineText.text = Language.GetStr("UI", "AF_ContentTitle");
        newmessageText.text = Language.GetStr("UI", "AH_NewMessage");
        addfriendText.text = Language.GetStr("UI", "AF_AddFriendTitle");
        closeText.text = Language.GetStr("UI", "AE_CloseTitle");
        applicanttitleText.text = Language.GetStr("UI", "AF_ApplicantTitle");
        sendmessagetext.text = Language.GetStr("FriendItem", "SendMessageButtonText");
        deletetext.text = Language.GetStr("FriendItem", "DeleteButtonText");
        accepttext.text = Language.GetStr("ApplicantItem", "Accept");
        refusetext.text = Language.GetStr("ApplicantItem", "Deny");
        addfriendBtn.onClick.AddListener(OnAddFriendBtnClick);
        // Closing plays the close sound. OnWillClose removes this listener together with the
        // others on closeBtn.
        closeBtn.onClick.AddListener(() => { this.Close(); SoundManager.PlayEffect("CloseClip"); });
        newMessageflag.gameObject.SetActive(false);
        ApplicantScrollRect.SetActive(false);
        // Toggle on shows the applicant page and toggle off shows the friend page (see
        // OnToggleClick).
        applicantToggle.onValueChanged.AddListener((bool ison) => { OnToggleClick(applicantToggle, ison); });
        // The list view asks GetItemCount for the row count and then FriendItemRendererForPosition
        // for each row index below that count.
        friendlistView.getItemCountDelegate = GetItemCount;
        friendlistView.itemRendererForPositionDelegate = FriendItemRendererForPosition;
        friendlistView.itemSelectedDelegate = FriendItemSelected;
        // FriendManager is a shared instance that outlives the panel, so OnWillClose must remove
        // this handler.
        FriendManager.GetInstance().Updated.AddListener(OnFriendUpdated);

        applicantlistView.getItemCountDelegate = GetApplyItemCount;
        applicantlistView.itemRendererForPositionDelegate = ApplicantItemRendererForPosition;
        applicantlistView.itemSelectedDelegate = ApplicantItemSelected;
        ApplicantManager.GetInstance().Updated.AddListener(OnApplyUpdated);
    }

    public override void OnWillShow()
    {
        base.OnWillShow();
    }

    public override void OnPanelShown()
    {
        base.OnPanelShown();
        // Both requests report back through the Updated events wired in Awake, which then refresh
        // the counter and the two lists.
        FriendManager.GetInstance().RequestFriendList();
        ApplicantManager.GetInstance().RequestApplicant();
    }

    void OnFriendUpdated()
    {
        friendDatas = FriendManager.GetInstance().GetDataList();
        // For example, 12 friends and a maxFriends of 50 show "12/50".
        friendamountText.text = friendDatas.Count + "/" + FriendManager.maxFriends;
        friendlistView.Reload();
    }

    void OnApplyUpdated()
    {
        applicantDatas = ApplicantManager.GetInstance().GetDataList();
        applicantlistView.Reload();

        // When the applicant page is open, the bottom button is "accept all" and is enabled only
        // while there are applicants. Otherwise the new-message flag shows whether the applicant
        // manager reports new applicants.
        if (ApplicantScrollRect.activeSelf)
            addfriendBtn.interactable = applicantDatas.Count > 0;
        else
            newMessageflag.gameObject.SetActive(ApplicantManager.GetInstance().HasNew());
    }

    ItemRenderer FriendItemRendererForPosition(int position)
    {
        // The row prefab must carry a FriendItem, because the cast result is used without a null
        // check.
        var item = friendlistView.CreateItemRenderer(string.Empty) as FriendItem;
        item.data = friendDatas[position];
        item.onClickSendMessage = OnClickSendMessage;
        item.onClickDelete = OnClickDelete;
        item.onClickVisit = OnClickVisit;
        return item;
    }

    /// <summary>
    /// Selecting a row does nothing; all actions go through the row's own buttons.
    /// </summary>
    void FriendItemSelected(ItemRenderer itemRenderer)
    {
    }

    int GetItemCount()
    {
        return friendDatas.Count;
    }

    int GetApplyItemCount()
    {
        return applicantDatas.Count;
    }

    /// <summary>
    /// Same pattern as the friend rows: each applicant row gets its data and its accept and refuse
    /// callbacks.
    /// </summary>
    ItemRenderer ApplicantItemRendererForPosition(int position)
    {
        var item = applicantlistView.CreateItemRenderer(string.Empty) as ApplicantItem;
        item.data = applicantDatas[position];
        item.onClickAccept = OnClickAccept;
        item.onClickRefuse = OnClickRefuse;
        return item;
    }

    void ApplicantItemSelected(ItemRenderer itemRenderer)
    {
    }

    public static FriendPanel Create()
    {
        // Loads the panel prefab from this resource path through PopUpManager and returns the
        // panel instance.
        return PopUpManager.AddPopUp<FriendPanel>("Prefab/UI/Social/FriendPanel");
    }

    /// <summary>
    /// One bottom button serves both pages, so this method swaps its label, its click handler and
    /// its enabled state along with the visible page.
    /// </summary>
    public void OnToggleClick(Toggle toggle, bool value)
    {
        if (value)
        {
            FriendScrollRect.SetActive(false);
            ApplicantScrollRect.SetActive(true);
            addfriendText.text = Language.GetStr("UI", "AF_AcceptAllButtonTitle");
            // The add-friend handler is removed before the accept-all handler is added, so a click
            // runs only the action for the current page.
            addfriendBtn.onClick.RemoveListener(OnAddFriendBtnClick);
            addfriendBtn.onClick.AddListener(OnAcceptAllBtnClick);
            addfriendBtn.interactable = applicantDatas.Count > 0;
            ApplicantManager.GetInstance().RequestApplicant();
            // Opening the applicant page counts as seeing the new applicants, so the new flag is
            // cleared and the marker is hidden.
            ApplicantManager.GetInstance().ClearNew();
            newMessageflag.gameObject.SetActive(false);
        }
        else
        {
            FriendScrollRect.SetActive(true);
            ApplicantScrollRect.SetActive(false);
            addfriendText.text = Language.GetStr("UI", "AF_AddFriendTitle");
            addfriendBtn.onClick.AddListener(OnAddFriendBtnClick);
            addfriendBtn.onClick.RemoveListener(OnAcceptAllBtnClick);
            // Adding a friend is always available, unlike accept-all, which needs at least one
            // applicant.
            addfriendBtn.interactable = true;
            FriendManager.GetInstance().RequestFriendList();
            // Resets the private-message manager's gotNew flag.
            PrivateMessageManager.GetInstance().ClearNew();
        }
        SoundManager.PlayEffect("BtnClip");
    }

    void OnClickSendMessage(FriendItem friendItem)
    {
        FriendData friendData = friendItem.data as FriendData;
        PrivateMessagePanel.Create(friendData.id);
    }

    void OnClickDelete(FriendItem friendItem)
    {
        // Deletion waits for the player to confirm in an OK/Cancel alert.
        AlertPanel.Show(Language.GetStr("FriendItem", "DeleteWarning"), AlertPanel.enumAlertPanelButton.OK_CANCEL, (evt) =>
        {
            // YES is the OK choice of the OK_CANCEL alert; cancelling leaves the item in
            // place.
            if (evt.detail == AlertPanel.YES)
                FriendManager.GetInstance().Delete((friendItem.data as FriendData).id);
        });
    }

    void OnClickAccept(ApplicantItem applicantItem)
    {
        // If the friend list is already full, an alert is shown and the accept request is not
        // sent.
        if (FriendManager.GetInstance().IsFull())
        {
            AlertPanel.Show(Language.GetStr("ApplicantItem", "FriendFullSelf"), AlertPanel.enumAlertPanelButton.OK, null);
            return;
        }
        FriendData friendData = applicantItem.data as FriendData;
        ApplicantManager.GetInstance().Accept(friendData.id, true);
    }

    void OnClickRefuse(ApplicantItem applicantItem)
    {
        FriendData friendData = applicantItem.data as FriendData;
        // Refusing removes the id from the friend manager and from the applicant manager.
        FriendManager.GetInstance().Delete(friendData.id);
        ApplicantManager.GetInstance().Delete(friendData.id);
    }

    void OnAcceptAllBtnClick()
    {
        // Accepting everyone must not push the total over the cap. For example, with a cap of 50,
        // 48 friends plus 2 applicants make 50 and pass, while a third applicant makes 51 and
        // shows the alert.
        if (applicantDatas.Count + friendDatas.Count > FriendManager.maxFriends)
        {
            AlertPanel.Show(Language.GetStr("ApplicantItem", "FriendFullSelf"), AlertPanel.enumAlertPanelButton.OK, null);
            return;
        }
        ApplicantManager.GetInstance().AcceptAll();
        // The success alert appears as soon as AcceptAll is called, without waiting for its
        // result.
        AlertPanel.Show(Language.GetStr("ApplicantItem", "AcceptFriendSucceed"), AlertPanel.enumAlertPanelButton.OK, null);
    }

    public void OnAddFriendBtnClick()
    {
        AddFriendPanel.Create();
        SoundManager.PlayEffect("BtnClip");
    }

	void OnClickVisit(FriendItem item)
	{
		FriendData friendData = item.data as FriendData;
		// Starts the visit to this friend and then closes the panel.
		VisitManager.Visit(friendData.id);
        Close();
	}

    public override void OnWillClose()
    {
        base.OnWillClose();
        // RemoveAllListeners also drops the listeners added in Awake, including the close lambda.
        addfriendBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.RemoveAllListeners();
        FriendManager.GetInstance().Updated.RemoveListener(OnFriendUpdated);
        ApplicantManager.GetInstance().Updated.RemoveListener(OnApplyUpdated);
    }
}
