/*
 * Lists party rooms page by page in a popup and lets the player open one. Data arrives in two
 * server round trips: PullData asks for rooms after those already loaded, OnMessageGot appends the
 * received rooms and asks for their full status, and the status reply sets each room's isFull
 * flag, hides the loading tip and reloads the list. The toggle switches between all rooms and the
 * player's own, clearing loaded data before fetching again. Listeners added in Awake are removed
 * in OnWillClose.
 */
using System;
using System.Collections.Generic;
using ValsaNor;

using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PartyListPanel : PopUpPanel
{
	/// <summary>
	/// Set by Create and cleared in OnWillClose.
	/// </summary>
	public static PartyListPanel instance;

	public Text numberTxt;
	public Text nameTxt;
	public Text statusTxt;
	public Text timeTxt;
	public Text peopleTxt;
	public Text selfTxt;
	public Toggle selfToggle;

	public Button createBtn;
	public Text createTxt;

	public Button closeBtn;
	public Text closeTxt;
	public Text tipTxt;

	public ListView listView;
	public ScrollRect scrollRect;

	/// <summary>
	/// True from PullData until the full-status reply has been handled.
	/// </summary>
	bool loading = false;
	bool selfOnly = false;

	/// <summary>
	/// Rooms loaded so far, in arrival order; its count is the skip offset for the next request and
	/// the source of the list view's rows.
	/// </summary>
	private List<PartyItemData> partyItemDatas;

	void Awake()
	{
		titleTxt.text = Language.GetStr("UI", "Z_Title");
		numberTxt.text = Language.GetStr("UI", "Z_InfoLab0");
		nameTxt.text = Language.GetStr("UI", "Z_InfoLab1");
		statusTxt.text = Language.GetStr("UI", "Z_InfoLab2");
		timeTxt.text = Language.GetStr("UI", "Z_InfoLab3");
		peopleTxt.text = Language.GetStr("UI", "Z_InfoLab4");
		selfTxt.text = Language.GetStr("UI", "Z_InfoLab5");
		createTxt.text = Language.GetStr("UI", "Z_CreateLab");
		closeTxt.text = Language.GetStr("Common", "Close");
		tipTxt.text = Language.GetStr("UI", "Loading");

		selfToggle.onValueChanged.AddListener(OnClickSelfToggle);
		createBtn.onClick.AddListener(OnClickCreate);
		closeBtn.onClick.AddListener(OnClickClose);

		listView.getItemCountDelegate = GetItemCount;
		listView.itemRendererForPositionDelegate = ItemRendererForPosition;
		
		partyItemDatas = new List<PartyItemData>();

		MessageManager.GetInstance().MessageGot.AddListener(this.OnMessageGot);
	}

	public override void OnWillClose()
	{
		base.OnWillClose();

		instance = null;

		selfToggle.onValueChanged.RemoveListener(OnClickSelfToggle);
		createBtn.onClick.RemoveListener(OnClickCreate);
		closeBtn.onClick.RemoveListener(OnClickClose);
		MessageManager.GetInstance().MessageGot.RemoveListener(this.OnMessageGot);
	}

	public override void OnPanelShown()
	{
		base.OnPanelShown();
		
		PullData();
	}

	void Update ()
	{
		if (!loading)
		{
		}
	}

	int GetItemCount()
	{
		return partyItemDatas != null ? partyItemDatas.Count : 0;
	}

	ItemRenderer ItemRendererForPosition(int position)
	{
		// The empty key names the renderer prefab to build from; the as-cast gives null if the
		// created renderer is not a PartyItem.
		PartyItem item = listView.CreateItemRenderer(String.Empty) as PartyItem;
		item.data = partyItemDatas[position];
		item.onClick = OnClickJoin;
		return item;
	}

	void OnClickJoin(PartyItem partyItem)
	{
		// Hands the chosen room to PartyController and switches the game state before the list
		// closes.
		PartyController.GetInstance().currentItemData = partyItem.data as PartyItemData;
		GameController.instance.SetState(GameController.GameState.Party);

		Close();
	}

	void OnClickSelfToggle(bool value)
	{
		// Clearing both the view and the data resets the skip count to zero, so PullData starts
		// again from the first room under the new filter.
		selfOnly = value;
		listView.Clear();
		partyItemDatas.Clear();
		PullData();
	}

	void OnClickCreate()
	{
		CreatePartyPanel.Create();
	}

	void OnClickClose()
	{
		this.Close();
	}

	void PullData()
	{
		loading = true;
		this.GetComponent<Animator>().Play("ShowTip", 1, 0);
		// Rooms already loaded are skipped, so a second pull asks for the next page; with 20 rooms
		// loaded the request skips 20.
		int skipRoomCount = partyItemDatas.Count;

		// The "Mine" toggle (selfOnly) asks for the player's own rooms; otherwise all rooms are listed.
		if (!selfOnly)
		{
			MessageManager.GetInstance().SendRoomList(skipRoomCount);
		}
		else
		{
			MessageManager.GetInstance().SendMyRoomList(skipRoomCount);
		}
	}

	void OnMessageGot(CommandReceive cmd, Message msg)
	{
		if (cmd == CommandReceive.ReceiveRoomData
		|| cmd == CommandReceive.ReceiveCustomRoomData)
		{
			// FETCH DATA FIRST
			List<int> roomIds = new List<int>();

			// Rows from either reply are appended to earlier ones, and their ids collected so that
			// one status request covers the whole batch.
			ISFSArray sfsArray = msg.data.GetSFSArray(MessageLabel.DataArray);
			for (int i = 0; i < sfsArray.Count; ++i)
			{
				PartyItemData itemData = new PartyItemData(sfsArray.GetSFSObject(i));

				roomIds.Add(itemData.roomId);
				partyItemDatas.Add(itemData);
			}

			MessageManager.GetInstance().SendRoomFullStatus(roomIds);
		}
		else if (cmd == CommandReceive.ReceiveRoomFullStatus)
		{
			// BIND DATA
			bool[] bits = msg.data.GetBoolArray(MessageLabel.DataArray);
			// Ids and full flags are paired by index: bits[i] belongs to roomIds[i].
			int[] roomIds = msg.data.GetIntArray(MessageLabel.Data);
			
			for (int i = 0; i < roomIds.Length; ++i)
			{
				int roomId = roomIds[i];
				bool isFull = bits[i];

				// The search runs from the end, so the latest copy of a room id is updated; break
				// stops after one match, so duplicate entries earlier in the list keep their old
				// flag.
				for (int j = partyItemDatas.Count - 1; j >= 0; --j)
				{
					PartyItemData itemData = partyItemDatas[j];

					if (itemData.roomId == roomId)
					{
						itemData.isFull = isFull;
						break;
					}
				}
			}

			// The list reloads only after the status reply, so rooms appear with their full flag
			// already set.
			this.GetComponent<Animator>().Play("HideTip", 1, 0);
			loading = false;
			listView.Reload();
		}
	}

	public static PartyListPanel Create()
	{
		instance = PopUpManager.AddPopUp<PartyListPanel>("Prefab/UI/Party/PartyListPanel");
		return instance;
	}
}
