/*
 * Shows the comment board of the garden currently open. On show it records the garden owner's id,
 * asks CommentManager for that owner's comments, and rebuilds its list whenever CommentManager
 * announces an update for that id. The friend-filter toggle re-requests, and the filter is applied
 * during the rebuild. Rows forward their buttons back to this panel for adding friends, messaging
 * and visiting. Posting is limited by a cooldown shared by all instances, and a successful post
 * forces a fresh fetch.
 */
using System.Collections.Generic;
using ValsaNor;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommentPanel : PopUpPanel
{
	public Text paneltitle;

	public Text tiptext;

	public Text friendnameText;

	public Text contentText;

	public Text friendfiltertext;

	public Text addfriendtext;

	public Text sendmessagetext;

	public Text commenttext;

	public Text inputholdertext;

	public Text closeText;

	public InputField inputcomment;

	public Toggle friendfilterToggle;

	public Button commentBtn;

	public Button closeBtn;

	public ListView CommentListView;

	public GameObject inputField;

	private List<CommentData> dataList;

	private long playerId;

	private int page;

	public static float commentInterval = 30f;

	/// <summary>
	/// Static, so the 30-second posting cooldown survives closing and reopening the panel. Starting
	/// at minus the interval lets the first comment through.
	/// </summary>
	private static float lastCommentTime = -commentInterval;

	public CommentPanel()
	{
	}

	private void Awake()
	{
		tiptext.text = Language.GetStr("UI", "U_Lab");
		paneltitle.text = Language.GetStr("UI", "Q_Tit");
		friendnameText.text = Language.GetStr("UI", "Q_NicknameTitle");
		contentText.text = Language.GetStr("UI", "Q_ContentTitle");
		friendfiltertext.text = Language.GetStr("UI", "Q_FriendFilterTitle");
		addfriendtext.text = Language.GetStr("UI", "AF_AddFriendTitle");
		sendmessagetext.text = Language.GetStr("FriendItem", "SendMessageButtonText");
		commenttext.text = Language.GetStr("UI", "Q_CommentLab");
		inputholdertext.text = Language.GetStr("UI", "Q_Placeholder");
		closeText.text = Language.GetStr("UI", "Q_CloseLab");
		// This listener is anonymous, which is why OnDestroy removes all close-button listeners
		// rather than this one.
		closeBtn.onClick.AddListener(delegate
		{
			Close();
			SoundManager.PlayEffect("CloseClip");
		});
		commentBtn.onClick.AddListener(OnCommentClick);
		friendfilterToggle.onValueChanged.AddListener(OnToggleClick);
		// When Reload runs, the list view gets its row count and its rows through these two
		// delegates.
		CommentListView.getItemCountDelegate = GetItemCount;
		CommentListView.itemRendererForPositionDelegate = ItemRendererForPosition;
		// The manager is a singleton that outlives the panel, so OnDestroy must remove this
		// listener.
		CommentManager.GetInstance().Updated.AddListener(OnCommentUpdate);
	}

	private void OnDestroy()
	{
		CommentManager.GetInstance().Updated.RemoveListener(OnCommentUpdate);
		closeBtn.onClick.RemoveAllListeners();
		commentBtn.onClick.RemoveListener(OnCommentClick);
	}

	public override void OnWillShow()
	{
		base.OnWillShow();
		// Hides the comment input in the player's own garden.
		if (Garden.instance.IsMine())
		{
			inputField.gameObject.SetActive(false);
		}
		page = 0;
		// OnCommentUpdate ignores any update whose id differs from playerId.
		playerId = StringUtil.ToLong(Garden.instance.gardenData.playerData.id);
	}

	public override void OnPanelShown()
	{
		base.OnPanelShown();
		CommentManager.GetInstance().Request(playerId, 0);
	}

	private void OnCommentUpdate(long id)
	{
		if (playerId != id)
		{
			return;
		}
		dataList = CommentManager.GetInstance().GetDataList(id);
		// Walks backwards so RemoveAt does not shift elements still to be checked. Every fetched
		// comment is marked read, including those the friend filter then drops.
		for (int i = dataList.Count - 1; i >= 0; i--)
		{
			CommentData commentData = dataList[i];
			commentData.state = CommentData.State.Readed;
			if (friendfilterToggle.isOn && !FriendManager.GetInstance().IsFriend(dataList[i].senderId))
			{
				dataList.RemoveAt(i);
			}
		}
		CommentListView.Reload();
	}

	private ItemRenderer ItemRendererForPosition(int position)
	{
		CommentItem commentItem = CommentListView.CreateItemRenderer(string.Empty) as CommentItem;
		commentItem.data = dataList[position];
		commentItem.onClickSendMessage = OnClickSendMessage;
		commentItem.onClickvisit = OnClickvisit;
		commentItem.onClickAddfriend = OnClickAddfriend;
		return commentItem;
	}

	private int GetItemCount()
	{
		return (dataList == null) ? 0 : dataList.Count;
	}

	private void OnToggleClick(bool value)
	{
		// Within the manager's 60-second window this only re-raises Updated, so the list is
		// refiltered from the cache without a fetch.
		CommentManager.GetInstance().Request(playerId, page);
		SoundManager.PlayEffect("BtnClip");
	}

	private void OnClickAddfriend(CommentItem commentItem)
	{
		CommentData commentData = commentItem.data as CommentData;
		// The button is hidden once the request is sent, before the server's answer arrives.
		if (AddFriendPanel.AttempAddFriend(commentData.senderId))
		{
			commentItem.AddfriendBtn.gameObject.SetActive(false);
		}
	}

	private void OnClickSendMessage(CommentItem commentItem)
	{
		CommentData commentData = commentItem.data as CommentData;
		PrivateMessagePanel.Create(commentData.senderId);
	}

	private void OnClickvisit(CommentItem commentItem)
	{
		CommentData commentData = commentItem.data as CommentData;
		VisitManager.Visit(commentData.senderId);
		Close();
	}

	private void OnCommentClick()
	{
		// A click during the cooldown shows a tip and sends nothing.
		if (GameTime.time - lastCommentTime < commentInterval)
		{
			AlertPanel.Show(Language.GetStr("UI", "Q_CommentTip"), AlertPanel.BTN_OK);
			return;
		}
		// Empty text neither posts nor starts the cooldown.
		if (!StringUtil.Empty(inputcomment.text))
		{
			lastCommentTime = GameTime.time;
			BuddyRequest.AddComment(VisitManager.targetData.userId, inputcomment.text, BuddyRequest.CommentType.Garden).ResultEvent.AddListener(OnCommentAdd);
			inputcomment.text = string.Empty;
		}
	}

	private void OnCommentAdd(bool success, JsonData json)
	{
		if (success)
		{
			Debug.LogError("playerId" + playerId);
			// force skips the 60-second throttle, so the new comment is fetched right away.
			CommentManager.GetInstance().Request(playerId, 0, true);
			AlertPanel.Show(Language.GetStr("UI", "Q_CommentDone"), AlertPanel.BTN_OK);
		}
		else
		{
			AlertPanel.Show(Language.GetStr("UI", "Q_CommentFail"), AlertPanel.BTN_OK);
		}
	}

	public static CommentPanel Create()
	{
		return PopUpManager.AddPopUp<CommentPanel>("Prefab/UI/Social/CommentPanel");
	}
}
