/*
 * Shows the private-message thread with one buddy and lets the player send new messages to it.
 * Create stores the buddy id and asks PrivateMessageManager for the thread. The manager's Updated
 * event then refills dataList, marks every entry read and reloads the ListView, which pulls its
 * rows through GetItemCount and ItemRendererForPosition. A send posts through BuddyRequest and, on
 * success, asks the manager again, so the new message arrives by the same Updated path. Closing
 * removes the button and manager listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
using System.Collections.Generic;
using UnityEngine.Events;
using LitJson;

public class PrivateMessagePanel: PopUpPanel
{
    public Text title;
    public Text nicknametitle;
    public Text contenttitle;
    public Text timetitle;
    public Text closebtntext;
    public Text placeholdertext;
    public Text sendmessagetext;
    public Text loadingtext;

    public Button CloseBtn;
    public Button SendMessageBtn;
    public InputField inputField;

    public ListView listView;
    public List<PrivateMessageData> dataList;
    /// <summary>
    /// Set by Create; Request and the filter in OnPrivateMessageUpdate both rely on it.
    /// </summary>
    private long buddyId;

    private void Awake()
    {
        title.text = Language.GetStr("UI", "AH_PanelTitle");
        nicknametitle.text = Language.GetStr("UI", "AH_NicknameTitle");
        contenttitle.text = Language.GetStr("UI", "AH_ContentTitle");
        timetitle.text = Language.GetStr("UI", "AH_TimeTitle");
        closebtntext.text = Language.GetStr("UI", "AH_CloseButtonTitle");
        placeholdertext.text = Language.GetStr("UI", "AH_PlaceholderTitle");
        sendmessagetext.text = Language.GetStr("UI", "AH_SendMessageButtonTitle");
        loadingtext.text = Language.GetStr("UI", "AH_Loading");
        CloseBtn.onClick.AddListener(OnCloseBtnClick);
        SendMessageBtn.onClick.AddListener(OnSendMessageBtnClick);

        // The list asks these delegates for its row count and for each row. GetItemCount treats a
        // null dataList as zero rows, so the list can be drawn before any data arrives.
        listView.getItemCountDelegate = this.GetItemCount;
        listView.itemRendererForPositionDelegate = this.ItemRendererForPosition;

        // Subscribed here and removed in OnCloseBtnClick.
        PrivateMessageManager.GetInstance().Updated.AddListener(this.OnPrivateMessageUpdate);
    }

    private void Request()
    {
        PrivateMessageManager.GetInstance().Request(this.buddyId, false);
    }

    private void OnPrivateMessageUpdate(long id)
    {
        // Updated is raised with any buddy's id, so updates for other threads are dropped.
        if(id != this.buddyId) return;

        dataList = PrivateMessageManager.GetInstance().GetDataList(this.buddyId);
        // Every fetched message is marked read once this thread is shown.
        for(int i = 0; i<dataList.Count; i++)
        {
            dataList[i].state = PrivateMessageData.State.Readed;
        }
        listView.Reload();
    }

    private ItemRenderer ItemRendererForPosition(int position)
    {
        // Assumes position is below GetItemCount's value; each renderer gets its message entry as
        // data.
        ItemRenderer item = listView.CreateItemRenderer(string.Empty);
        item.data = dataList[position];
        return item;
    }

    private int GetItemCount()
    {
        return (dataList == null) ? 0 : dataList.Count;
    }

    private void OnSendMessageBtnClick()
    {
        if (StringUtil.Empty(inputField.text))
        {
            AlertPanel.Show(Language.GetStr("UI", "AH_PrivateMessageEmpty"), AlertPanel.BTN_OK);
            return;
        }

        // On success the thread is requested again, with true, so the new message comes back
        // through OnPrivateMessageUpdate; on failure an alert is shown.
        BuddyRequest.AddComment(buddyId, inputField.text, BuddyRequest.CommentType.PrivateMessage).ResultEvent.AddListener((bool success, JsonData json) => {
            if (success)
            {
                PrivateMessageManager.GetInstance().Request(this.buddyId, true);
            }
            else
            {
                AlertPanel.Show(Language.GetStr("UI", "AH_SendPrivateMessageFailed"), AlertPanel.BTN_OK);
            }
        });

        // The input is cleared at once, before the send result is known, so the text of a failed
        // message is not kept.
        inputField.text = string.Empty;

    }

    private void OnCloseBtnClick()
    {
        // Besides closing, this removes the listeners added in Awake, so the manager no longer
        // calls into this panel.
        Close();
        CloseBtn.onClick.RemoveAllListeners();
        SendMessageBtn.onClick.RemoveAllListeners();

        PrivateMessageManager.GetInstance().Updated.RemoveListener(this.OnPrivateMessageUpdate);
    }

    public static PrivateMessagePanel Create(long buddyId)
    {
        PrivateMessagePanel panel = PopUpManager.AddPopUp<PrivateMessagePanel>("Prefab/UI/Social/PrivateMessagePanel", null);
        panel.buddyId = buddyId;
        panel.Request();
        return panel;
    }
}
