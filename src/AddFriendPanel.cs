/*
 * Runs the add-friend popup: it fetches a recommended-player list when shown, lets the player
 * search by nickname, and shows one candidate nickname at a time. Search results and
 * recommendations are two lists, each with its own cursor, and both feed the single nickname
 * label. A search cursor of -1 means no search result is selected, so display, cycling and
 * applying fall back to the current recommendation. Applying goes through the static
 * AttempAddFriend, which other panels also call, and the popup closes only when a request was
 * actually sent.
 */
using System;
using System.Collections.Generic;
using ValsaNor;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AddFriendPanel : PopUpPanel
{
	public Text title;

	public Text searchtext;

	public Text tiptext;

	public Text nicknametext;

	public Text changeunderlinetext;

	public Text applytext;

	public Button searchBtn;

	public Button closeBtn;

	public Button changeBtn;

	public Button applyBtn;

	public InputField inputField;

	/// <summary>
	/// Search results. friendIndex is the cursor into them and is -1 when no search result is
	/// selected.
	/// </summary>
	private List<FriendData> friendDatas;

	private int friendIndex;

	private List<FriendData> recommendDatas;

	private int recommendIndex;

	public AddFriendPanel()
	{
	}

	private void Awake()
	{
		title.text = Language.GetStr("UI", "AG_Title");
		searchtext.text = Language.GetStr("UI", "AG_SearchButtonTitle");
		tiptext.text = Language.GetStr("UI", "AG_TipTitle0");
		nicknametext.text = Language.GetStr("UI", "AF_NicknameTitle");
		changeBtn.GetComponent<Text>().text = Language.GetStr("UI", "AG_ChangeButtonTitle");
		// Builds the underline one character longer than the title plus one: it starts with one
		// underscore and the loop adds Length + 1 more, so a 4-character title gives 6
		// underscores.
		string underline = "_";
		for (int i = 0; i <= Language.GetStr("UI", "AG_ChangeButtonTitle").Length; i++)
		{
			underline += "_";
		}
		changeunderlinetext.text = underline;
		applytext.text = Language.GetStr("UI", "AG_ApplyButtonTitle");
		searchBtn.onClick.AddListener(OnSearchBtnClick);
		closeBtn.onClick.AddListener(OnCloseBtnClick);
		changeBtn.onClick.AddListener(OnChangeBtnClick);
		applyBtn.onClick.AddListener(OnApplyBtnClick);
		friendDatas = new List<FriendData>();
		recommendDatas = new List<FriendData>();
	}

	private void OnDestroy()
	{
		searchBtn.onClick.RemoveListener(OnSearchBtnClick);
		closeBtn.onClick.RemoveListener(OnCloseBtnClick);
		changeBtn.onClick.RemoveListener(OnChangeBtnClick);
		applyBtn.onClick.RemoveListener(OnApplyBtnClick);
	}

	public static AddFriendPanel Create()
	{
		return PopUpManager.AddPopUp<AddFriendPanel>("Prefab/UI/Social/AddFriendPanel");
	}

	public override void OnPanelShown()
	{
		base.OnPanelShown();
		// Both cursors start at -1, so nothing is selected until the recommendation response
		// arrives.
		friendIndex = (recommendIndex = -1);
		BuddyRequest.RecommendList().ResultEvent.AddListener(delegate(bool success, JsonData json)
		{
			if (success)
			{
				recommendDatas.Clear();
				JsonData jsonData = json["l"];
				for (int i = 0; i < jsonData.Count; i++)
				{
					recommendDatas.Add(new FriendData(jsonData[i]));
				}
				recommendIndex = (recommendDatas.Count > 0) ? 0 : (-1);
			}
			// Runs even when the request fails. With a fresh list it advances the cursor from 0 to
			// 1 before showing, so with 3 recommendations the second one appears first, and with 1
			// it wraps back to 0. It also plays the button sound.
			OnChangeBtnClick();
		});
	}

	private void OnSearchBtnClick()
	{
		if (StringUtil.Empty(inputField.text))
		{
			AlertPanel.Show(Language.GetStr("UI", "AG_SearchNameEmpty"), AlertPanel.BTN_OK);
			SoundManager.PlayEffect("BubbleClip");
			return;
		}
		BuddyRequest.Find(inputField.text).ResultEvent.AddListener(OnSearchResult);
		// Cleared right after sending; the result arrives later through OnSearchResult.
		inputField.text = string.Empty;
		SoundManager.PlayEffect("BtnClip");
	}

	private void OnSearchResult(bool success, JsonData json)
	{
		if (success)
		{
			friendDatas.Clear();
			JsonData jsonData = json["l"];
			for (int i = 0; i < jsonData.Count; i++)
			{
				friendDatas.Add(new FriendData(jsonData[i]));
			}
		}
		// On failure the previous results are kept, so this count reflects whatever the last
		// successful search returned.
		if (friendDatas.Count == 0)
		{
			// -1 marks no search selection, so ShowSearchResult puts the current recommendation's
			// nickname in the label instead.
			ShowSearchResult(-1);
			tiptext.text = Language.GetStr("UI", "AG_TipTitle1");
		}
		else
		{
			tiptext.text = Language.GetStr("UI", "AG_TipTitle2");
			ShowSearchResult(0);
		}
	}

	/// <summary>
	/// Sets the search cursor and shows that result. An out-of-range index shows the current
	/// recommendation instead, or leaves the label unchanged when there is none.
	/// </summary>
	private void ShowSearchResult(int index)
	{
		friendIndex = index;
		if (index >= 0 && index < friendDatas.Count)
		{
			nicknametext.text = friendDatas[index].nick;
		}
		else if (recommendIndex >= 0)
		{
			nicknametext.text = recommendDatas[recommendIndex].nick;
		}
	}

	private void OnChangeBtnClick()
	{
		// Search results take priority over recommendations. The modulo wraps the cursor, so index
		// 2 of 3 results goes to 0.
		if (friendIndex >= 0)
		{
			friendIndex++;
			friendIndex %= friendDatas.Count;
			ShowSearchResult(friendIndex);
		}
		else if (recommendIndex >= 0)
		{
			recommendIndex++;
			recommendIndex %= recommendDatas.Count;
			nicknametext.text = recommendDatas[recommendIndex].nick;
		}
		SoundManager.PlayEffect("BtnClip");
	}

	private void OnApplyBtnClick()
	{
		// 0 means no candidate; AttempAddFriend rejects it and the panel stays open.
		long targetId = 0L;
		if (friendIndex >= 0)
		{
			targetId = friendDatas[friendIndex].id;
		}
		else if (recommendIndex >= 0)
		{
			targetId = recommendDatas[recommendIndex].id;
		}
		if (AttempAddFriend(targetId))
		{
			Close();
		}
		SoundManager.PlayEffect("BtnClip");
	}

	/// <summary>
	/// Returns true once the application request is sent, not when the server accepts it; the
	/// outcome is reported later by an alert from onResult. A zero id or a full local friend list
	/// returns false without sending any request.
	/// </summary>
	public static bool AttempAddFriend(long targetId)
	{
		if (targetId == 0)
		{
			return false;
		}
		if (FriendManager.GetInstance().IsFull())
		{
			AlertPanel.Show(Language.GetStr("ApplicantItem", "FriendFullSelf"), AlertPanel.BTN_OK);
			return false;
		}
		UnityAction<bool, JsonData> onResult = delegate(bool success, JsonData json)
		{
			if (success)
			{
				AlertPanel.Show(Language.GetStr("UI", "AG_SendApplySucceed"), AlertPanel.BTN_OK);
			}
			else
			{
				int errorCode = JsonUtil.ToInt(json, "error");
				// Error 1012 shows the FriendFullOther message and 1011 the FriendFullSelf
				// message; any other failure shows the connection error.
				if (errorCode == 1012)
				{
					AlertPanel.Show(Language.GetStr("ApplicantItem", "FriendFullOther"), AlertPanel.BTN_OK);
				}
				else if (errorCode == 1011)
				{
					AlertPanel.Show(Language.GetStr("ApplicantItem", "FriendFullSelf"), AlertPanel.BTN_OK);
				}
				else
				{
					AlertPanel.Show(Language.GetStr("UI", "AG_ConnectError"), AlertPanel.BTN_OK);
				}
			}
		};
		BuddyRequest.ApplyBuddy(targetId).ResultEvent.AddListener(onResult);
		return true;
	}

	private void OnCloseBtnClick()
	{
		Close();
		SoundManager.PlayEffect("CloseClip");
	}
}
