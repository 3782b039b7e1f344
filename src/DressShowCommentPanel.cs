using UnityEngine.UI;
using System;
using ValsaNor;
using UnityEngine;
using UnityEngine.Events;
using LitJson;
using System.Collections.Generic;
/// <summary>
/// Class to manipulte all things happend in comment panel.
/// </summary>
public class DressShowCommentPanel : PopUpPanel
{
    /// <summary>
    /// Set on every Show, so it points at whichever panel was shown last; nothing here clears it on
    /// close.
    /// </summary>
    public static DressShowCommentPanel instance;
    public Text nicknameTxt,
        contentTxt;
    public Button closeBtn;
    public Text closeTxt;

    public ScrollRect scrollRect;
    public ListView listView;//The listview of comments.
    public Button sendBtn;//The send button.
    public Text sendTxt;//The send button text.
    public InputField inputField;//The input field.
    public Text inputHolder;//The text in the input field.

    private DressShowDetailData detailData = null;
    private ShowRequest commentListRequest;

    public bool pulling;

    public List<DressShowCommentData> commentDatas = null;

    /// <summary>
    /// Looks up the child widgets by their "$" names once, before any Show call uses them.
    /// </summary>
    public void Awake()
    {
        titleTxt = DynamicObjFinder.Find<Text>(this, "$TitleTxt");
        nicknameTxt = DynamicObjFinder.Find<Text>(this, "$NicknameTxt");
        contentTxt = DynamicObjFinder.Find<Text>(this, "$ContentTxt");
        closeBtn = DynamicObjFinder.Find<Button>(this, "$CloseBtn");
        closeTxt = DynamicObjFinder.Find<Text>(this, "$CloseTxt");
        scrollRect = DynamicObjFinder.Find<ScrollRect>(this, "$ScrollRect");
        listView = DynamicObjFinder.Find<ListView>(this, "$ListView");
        sendBtn = DynamicObjFinder.Find<Button>(this, "$SendBtn");
        sendTxt = DynamicObjFinder.Find<Text>(this, "$SendTxt");
        inputField = DynamicObjFinder.Find<InputField>(this, "$InputField");
        inputHolder = DynamicObjFinder.Find<Text>(this, "$InputHolder");
    }
    /// <summary>
    /// Show the DressShowCommentPanel.
    /// </summary>
    /// <param name="detailData"></param>
    public void Show(DressShowDetailData detailData)
    {

        // Stored before Show() so the base show logic and the send handler see this show's id.
        this.detailData = detailData;

        Show();

        instance = this;

        titleTxt.text = Language.GetStr("UI", "Ph_Tit");
        nicknameTxt.text = Language.GetStr("UI", "Ph_NicknameTitle");
        contentTxt.text = Language.GetStr("UI", "Ph_ContentTitle");
        closeTxt.text = Language.GetStr("UI", "Ph_CloseLab");
        sendTxt.text = Language.GetStr("UI", "Ph_CommentLab");
        inputHolder.text = Language.GetStr("UI", "Ph_Placeholder");
        // Listeners are added on each Show and removed in OnPanelClosed; the two calls must stay
        // paired or a reopened panel fires OnClickSend twice.
        sendBtn.onClick.AddListener(OnClickSend);
        closeBtn.onClick.AddListener(OnClickClose);

        // The item prefab is registered once under the empty key, which ItemRendererForPosition
        // later asks for by the same key.
        if (!listView.ContainsPrefab(string.Empty))
        {
            DressShowCommentItem prefab = RootCommentItem.Create<DressShowCommentItem>(listView.transform);
            listView.AddItemRendererPrefab(prefab);
        }
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;

        // A fresh list per Show, so comments from a previously opened show are not kept.
        commentDatas = new List<DressShowCommentData>();
        // By default show the first page.
        Debug.LogError(detailData.dressShowId);
        // Requests page 1 only; later pages are never requested here.
        commentListRequest = ShowRequest.CommentList(detailData.dressShowId,1);
        commentListRequest.ResultEvent.AddListener(OnShowCommentList);

    }

    /// <summary>
    /// If data is succesfully get to server, then set comment list and DressShowCommentPanel. If can't, then print the err. 
    /// </summary>
    /// <param name="success"></param>
    /// <param name="json"></param>
    private void OnShowCommentList(bool success, JsonData json)
    {
        if (success)
        {
            // Expects a "list" array in the response; a missing key is not guarded.
            JsonData arr = json["list"];
            for (int i = 0; i < arr.Count; ++i)
            {
                DressShowCommentData commentData = new DressShowCommentData(arr[i]);
                Debug.LogError("userId:" + commentData.userId);
                Debug.LogError("id" + commentData.id);
                // Skips entries the list already holds, as judged by DressShowCommentData
                // equality.
                if (!commentDatas.Contains(commentData))
                {
                    commentDatas.Add(commentData);
                }
            }

            // Rebuilds the rows from commentDatas via the count and renderer delegates.
            listView.Reload();
        }
        else
        {
            Debug.LogError("Error");
        }
    }
    public override void OnPanelClosed()
    {
        base.OnPanelClosed();

        sendBtn.onClick.RemoveListener(OnClickSend);
        closeBtn.onClick.RemoveListener(OnClickClose);
        // Detaches from the request sent by Show, so a late answer does not reach a closed panel.
        if (commentListRequest != null)
            commentListRequest.ResultEvent.RemoveListener(OnShowCommentList);
        // Clears the rendered rows; commentDatas is replaced on the next Show.
        listView.Clear();
    }
    public static DressShowCommentPanel Create()
    {
        return ResourceManager.Instantiate<DressShowCommentPanel>(
            "Prefab/UI/DressShow",// this comment_panel does in the DressShow panel set.
            "DressShowCommentPanel",
            MainCanvas.GetMiddle());
    }
    /// <summary>
    /// Get count of comments.
    /// </summary>
    /// <returns></returns>
    public int GetItemCount()
    {
        return commentDatas.Count;
    }
    /// <summary>
    /// Get a view by give a postion.
    /// </summary>
    /// <param name="position">Postion of views.</param>
    /// <returns></returns>
    public ItemRenderer ItemRendererForPosition(int position)
    {
        DressShowCommentItem itemRenderer = listView.CreateItemRenderer(string.Empty) as DressShowCommentItem;
        itemRenderer.data = commentDatas[position];
        return itemRenderer;
    }
    /// <summary>
    /// Callback by click the send button.
    /// </summary>
    public void OnClickSend()
    {
        // Blank input sends nothing and plays no sound.
        if (!StringUtil.Empty(inputField.text))
        {
            // The filtered text is only used for the local row; the server call gets the raw
            // input.
            string filteredText = StringFilter.ReplaceSensitiveWord(inputField.text);
            
            ShowRequest.Comment(detailData.dressShowId, Session.myUserData.id, inputField.text);
            // Appends a local row right away without waiting for a server reply; it has no id, and
            // the player's own userId hides the row's friend, message and visit buttons.
            DressShowCommentData data = new DressShowCommentData();
            data.userId = Session.myUserId;
            data.showId = detailData.dressShowId.ToString();
            data.nickname = Session.myUserData.nick;
            data.content = filteredText;
            // Local clock time, not a server timestamp.
            data.time = DateTime.Now;
            commentDatas.Add(data);
            Debug.LogError(Session.myUserData.id);
            inputField.text = string.Empty;
            listView.Reload();

            SoundManager.PlayEffect("BtnClip", 1);
        }

    }
    /// <summary>
    /// CallBack by click the close button
    /// </summary>
    public void OnClickClose()
    {
        Close();

        SoundManager.PlayEffect("CloseClip", 1);
    }
}
