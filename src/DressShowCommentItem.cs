/*
 * Shows one dress-show comment row. Assigning data stores it and, when the value is a
 * DressShowCommentData, runs Initialize, which fills in the nickname and content and binds the
 * row's message, add-friend and visit actions to the comment's author. For the current user's own
 * comments, those three buttons are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class DressShowCommentItem : RootCommentItem
{
    public DressShowCommentData commentData;

    public override object data
    {
        get
        {
            return base.data;
        }
        set
        {
            base.data = value;
            commentData = data as DressShowCommentData;
            if (commentData != null)
            {
                Initialize();
            }
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        if (commentData.userId == Session.myUserId)
        {
            addFriendBtn.gameObject.SetActive(false);
            messageBtn.gameObject.SetActive(false);
            visitBtn.gameObject.SetActive(false);
        }
        nicknameTxt.text = commentData.nickname;
        contentTxt.text = commentData.content;

        // Removing each handler before adding it keeps it attached only once, even when Initialize
        // runs again for new data.
        onClickMessage -= OnClickMessageCallback;
        onClickAddFriend -= OnClickAddFriendCallback;
        onClickVisit -= OnClickVisitCallback;

        onClickMessage += OnClickMessageCallback;
        onClickAddFriend += OnClickAddFriendCallback;
        onClickVisit += OnClickVisitCallback;
    }

    void OnClickMessageCallback(RootCommentItem item)
    {
        PrivateMessagePanel.Create(commentData.userId);
        SoundManager.PlayEffect("BtnClip");
    }

    void OnClickAddFriendCallback(RootCommentItem item)
    {
        // The add-friend button hides only when AttempAddFriend returns true.
        if(AddFriendPanel.AttempAddFriend(commentData.userId))
        {
            addFriendBtn.gameObject.SetActive(false);
        }

        SoundManager.PlayEffect("BtnClip");
    }

    void OnClickVisitCallback(RootCommentItem item)
    {
        // Closes the comment and rate panels through their static instances before visiting the
        // author.
        DressShowCommentPanel.instance.Close();
        DressShowDetailRatePanel.instance.Close();
        VisitManager.Visit(commentData.userId);
        SoundManager.PlayEffect("BtnClip");
    }
}
