/*
 * Popup listing party members, with a toggle that narrows the list to friends. Initialize must be
 * called after Create: it keeps the full list, builds the shown copy, registers the row prefab and
 * list delegates, and wires the buttons. Each row's callbacks read the player id from the row data
 * to open private messages, send a friend request, or visit after confirmation.
 */
using System;
using System.Collections.Generic;
using ValsaNor;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PartyMemberPanel : PopUpPanel
{
	public Text nicknameTxt;
	public Text timeTxt;
	public Text friendTxt;
	public Toggle friendToggle;

	public Button closeBtn;
	public Text closeTxt;

	public RectTransform container;
	public ListView listView;
	public Button friendListBtn;
	public Text friendListTxt;

	/// <summary>
	/// Full member list as passed to Initialize; filtering never changes it, while playerDatas
	/// holds the rows shown.
	/// </summary>
	List<PartyPlayerData> originPlayerDatas;
	List<PartyPlayerData> playerDatas;

	public void Initialize(List<PartyPlayerData> playerDatas)
	{
		this.originPlayerDatas = playerDatas;
		this.playerDatas = new List<PartyPlayerData>();

		// Fills playerDatas with every member before the list is first loaded.
		FilterNoFriends(false);

		// UI
		nicknameTxt.text = Language.GetStr("UI", "AE_Nickname");
		timeTxt.text = Language.GetStr("UI", "AE_JoinedTimeTitle");
		friendTxt.text = Language.GetStr("UI", "AE_FilterTitle");
		friendListTxt.text = Language.GetStr("UI", "AE_FriendPanelButtonTitle");

		// The row prefab is registered only when none exists under the empty key, so repeated
		// Initialize calls on the same list add it once.
		if (!listView.ContainsPrefab(String.Empty))
		{
			PartyMemberItem prefab = RootCommentItem.Create<PartyMemberItem>(listView.transform);
			listView.AddItemRendererPrefab(prefab);
		}

		listView.getItemCountDelegate = GetItemCount;
		listView.itemRendererForPositionDelegate = ItemRendererForPosition;

		listView.Reload();

		friendToggle.onValueChanged.AddListener(OnFriendToggleChanged);
		friendListBtn.onClick.AddListener(OnClickFriendList);

		closeBtn.onClick.AddListener(OnClickClose);
	}

	int GetItemCount()
	{
		return playerDatas.Count;
	}

	ItemRenderer ItemRendererForPosition(int position)
	{
		PartyMemberItem item = listView.CreateItemRenderer(String.Empty) as PartyMemberItem;
		item.data = playerDatas[position];
		item.onClickMessage = OnClickMessage;
		item.onClickAddFriend = OnClickAddFriend;
		item.onClickVisit = OnClickVisit;
		return item;
	}

	long GetUserId(RootCommentItem partyMemberItem)
	{
		var playerData = partyMemberItem.data as PartyPlayerData;
		// Player ids are strings in the row data and are converted to long for the managers.
		return StringUtil.ToLong(playerData.id);
	}

	void OnClickMessage(RootCommentItem partyMemberItem)
	{
		PrivateMessagePanel.Create(GetUserId(partyMemberItem));
		Close();
	}

	void OnClickAddFriend(RootCommentItem partyMemberItem)
	{
		AddFriendPanel.AttempAddFriend(GetUserId(partyMemberItem));
	}

	void OnClickVisit(RootCommentItem partyMemberItem)
	{
		// Visiting first asks for confirmation; only the YES button goes ahead and closes
		// this panel.
		AlertPanel.Show(Language.GetStr("PlazaroomMemberItem", "VisitWarning"),
			AlertPanel.BTN_CANCEL_OK,
			evt =>
			{
				if (evt.detail == AlertPanel.YES)
				{
					VisitManager.Visit(GetUserId(partyMemberItem));
					Close();
				}
			});
	}

	/// <summary>
	/// True keeps only members FriendManager reports as friends, false keeps every member; 5
	/// members with 2 friends give 2 rows when on and 5 when off.
	/// </summary>
	void FilterNoFriends(bool value)
	{
		playerDatas.Clear();

		for (int i = 0; i < originPlayerDatas.Count; ++i)
		{
			PartyPlayerData playerData = originPlayerDatas[i];
			long playerId = StringUtil.ToLong(playerData.id);

			if (value)
			{
				if (FriendManager.GetInstance().IsFriend(playerId))
				{
					playerDatas.Add(playerData);
				}
			}
			else
			{
				playerDatas.Add(playerData);
			}
		}

		listView.Reload();
	}

	void OnFriendToggleChanged(bool value)
	{
		FilterNoFriends(value);
	}

	void OnClickFriendList()
	{
		FriendPanel.Create();
	}

	void OnClickClose()
	{
		this.Close();
	}

	public static PartyMemberPanel Create()
	{
		return PopUpManager.AddPopUp<PartyMemberPanel>("Prefab/UI/Party/PartyMemberPanel");
	}
}
