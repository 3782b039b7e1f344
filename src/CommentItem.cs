/*
 * Renders one comment as a list row and forwards its Send Message, Visit and Add Friend clicks to
 * callbacks set by the owning panel. Setting data relabels the row: the player's own comments show
 * a green localized "Me" label. Send Message appears only for senders in the cached friend list,
 * and Add Friend only for other senders who are not friends.
 */
using System;
using ValsaNor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommentItem : ItemRenderer
{
	public Text sendername;

	public Text content;

	public Button SendMessageBtn;

	public Button visitBtn;

	public Button AddfriendBtn;

	public Action<CommentItem> onClickSendMessage;

	public Action<CommentItem> onClickvisit;

	public Action<CommentItem> onClickAddfriend;

	public CommentItem()
	{
	}

	public override object data
	{
		get
		{
			return base.data;
		}
		set
		{
			base.data = value;
			CommentData commentData = value as CommentData;
			if (commentData != null)
			{
				if (commentData.senderId == Session.myUserId)
				{
					sendername.text = "<color=#6fc643ff>" + Language.GetStr("CommentItem", "Me") + "</color>";
				}
				else
				{
					sendername.text = commentData.senderName;
				}
				content.text = commentData.content;
				// Friendship comes from FriendManager's cache, so it reflects the last fetched
				// friend list.
				bool isFriend = FriendManager.GetInstance().IsFriend(commentData.senderId);
				SendMessageBtn.gameObject.SetActive(isFriend);
				// Add Friend is hidden for the player's own comments as well as for friends.
				AddfriendBtn.gameObject.SetActive(!isFriend && commentData.senderId != Session.myUserId);
			}
			// Removing first keeps one listener when a reused item gets its data again.
			SendMessageBtn.onClick.RemoveListener(new UnityAction(OnClickSendMessage));
			SendMessageBtn.onClick.AddListener(new UnityAction(OnClickSendMessage));
			visitBtn.onClick.RemoveListener(new UnityAction(OnClickvisit));
			visitBtn.onClick.AddListener(new UnityAction(OnClickvisit));
			AddfriendBtn.onClick.RemoveListener(new UnityAction(OnClickAddfriend));
			AddfriendBtn.onClick.AddListener(new UnityAction(OnClickAddfriend));
		}
	}

	/// <summary>
	/// The callback runs before the sound, and the sound still plays when the callback is null.
	/// </summary>
	private void OnClickSendMessage()
	{
		if (this.onClickSendMessage != null)
		{
			this.onClickSendMessage.Invoke(this);
		}
		SoundManager.PlayEffect("BtnClip");
		Debug.LogError("onClickSendMessage");
	}

	private void OnClickvisit()
	{
		if (this.onClickvisit != null)
		{
			this.onClickvisit.Invoke(this);
		}
		SoundManager.PlayEffect("BtnClip");
	}

	private void OnClickAddfriend()
	{
		if (this.onClickAddfriend != null)
		{
			this.onClickAddfriend.Invoke(this);
		}
		SoundManager.PlayEffect("BtnClip");
	}
}
