/*
 * Renders one friend as a list row: nickname, a relative last-online time refreshed every second,
 * and a new-message tag from PrivateMessageManager. The Send Message, Delete and Visit buttons
 * only forward the row to callbacks set by the owner, and a button whose callback is null does
 * nothing.
 */
using System;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class FriendItem : ItemRenderer
{
	public Text nameTxt;

	public Text lastonlineTex;

	public GameObject newTag;

	public Text newLabel;

	public Button sendMessageBtn;

	public Button DeleteBtn;

	public Button visitBtn;

	public Text sendLabel;

	public Text deleteLabel;

	public Action<FriendItem> onClickSendMessage;

	public Action<FriendItem> onClickDelete;

	public Action<FriendItem> onClickVisit;

	public FriendItem()
	{
	}

	private void Awake()
	{
		sendLabel.text = Language.GetStr("FriendItem", "SendMessageButtonText");
		deleteLabel.text = Language.GetStr("FriendItem", "DeleteButtonText");
		newLabel.text = Language.GetStr("UI", "AH_NewMessage");
		sendMessageBtn.onClick.AddListener(OnClickSendMessage);
		DeleteBtn.onClick.AddListener(OnClickDelete);
		visitBtn.onClick.AddListener(OnVisitClick);
		// Only the time text is refreshed each second; the new-message tag changes only when data
		// is set again.
		Timer.Add(base.gameObject, UpdateTime, 1f);
	}

	private void OnDestroy()
	{
		sendMessageBtn.onClick.RemoveListener(OnClickSendMessage);
		DeleteBtn.onClick.RemoveListener(OnClickDelete);
		visitBtn.onClick.RemoveListener(OnVisitClick);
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
			FriendData friendData = value as FriendData;
			if (friendData != null)
			{
				nameTxt.text = friendData.nick;
				lastonlineTex.text = friendData.GetLastOnline();
				// Checked only at assignment, so the tag updates when the owner reassigns data.
				newTag.SetActive(PrivateMessageManager.GetInstance().HasNewMessage(friendData.id));
			}
		}
	}

	private void OnClickSendMessage()
	{
		if (this.onClickSendMessage != null)
		{
			this.onClickSendMessage.Invoke(this);
		}
	}

	private void OnClickDelete()
	{
		if (this.onClickDelete != null)
		{
			this.onClickDelete.Invoke(this);
		}
	}

	private void OnVisitClick()
	{
		if (this.onClickVisit != null)
		{
			this.onClickVisit.Invoke(this);
		}
	}

	private void UpdateTime()
	{
		if (data != null)
		{
			FriendData friendData = data as FriendData;
			if (friendData != null)
			{
				lastonlineTex.text = friendData.GetLastOnline();
			}
		}
	}
}
