/*
 * List row for one party member showing the nickname, friend-related buttons and the time elapsed
 * since the member's createTime, which a Timer callback refreshes.
 */
using System;

using ValsaNor;

using UnityEngine;
using UnityEngine.UI;

public class PartyMemberItem : RootCommentItem
{
	void Start ()
	{
		Timer.Add(gameObject, OnTick, 1.0f);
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

			// Data of another type leaves partyPlayerData null and the row is not refilled.
			partyPlayerData = data as PartyPlayerData;

			if (partyPlayerData != null)
			{
				Initialize();
			}
		}
	}

	public PartyPlayerData partyPlayerData;

	protected override void Initialize()
	{
		base.Initialize();

		nicknameTxt.text = partyPlayerData.nickname;

		long playerId = StringUtil.ToLong(partyPlayerData.id);
		bool isFriend = FriendManager.GetInstance().IsFriend(playerId);
		// Add-friend shows only for non-friends other than the current user; the message button
		// and new-message flag apply only to friends.
		addFriendBtn.gameObject.SetActive(!isFriend && playerId != Session.myUserId);
		messageBtn.gameObject.SetActive(isFriend);

		if (isFriend)
		{
			newMessageFlag.gameObject.SetActive(PrivateMessageManager.GetInstance().HasNewMessage(playerId));
		}
		else
		{
			newMessageFlag.gameObject.SetActive(false);
		}

		OnTick();
	}

	void OnTick()
	{
		if (partyPlayerData == null) { return; }
		contentTxt.text = FriendData.GetTimePassed((float)DateTime.Now.Subtract(partyPlayerData.createTime).TotalSeconds);
	}
}
