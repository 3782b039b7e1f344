/*
 * Main party screen with currency counters, a chat area and buttons for members and chests. Chat
 * lines arrive through PartyController.ChatEvent: each one updates the one-line preview and is
 * appended to the history that the expanded panel lists. Outgoing text or emoji is packed into a
 * PartyMessageData and sent via MessageManager, and SendMessage does not add it to the history;
 * the history grows only in OnReceiveMessage. Listeners added in Awake are removed in
 * OnPanelClosed.
 */
using System;
using System.Collections.Generic;
using ValsaNor;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PartyPanel : PopUpPanel
{
	public Text goldTxt;
	public Text diamondTxt;

	// Bottom
	public Transform messageContainer;

	public Transform bigMessagePanel;
	public Transform bigMessageContainer;
	public ListView bigMessageListView;
	public Button bigMessageCloseBtn;

	public Transform smallMessagePanel;
	public Text smallMessageContentTxt;
	public Image smallMessageContentIcon;
	public Button smallMessageOpenBtn;

	public Button quitBtn;
	public InputField inputField;
	public Button sendBtn;

	public Button emojBtn;
	public Transform emojPanel;
	public Button emojMaskBtn;
	public Button happyBtn;
	public Button expectBtn;
	public Button surprisedBtn;
	public Button aggrievedBtn;
	public Button depressedBtn;
	public Button lechBtn;
	public Button shameBtn;
	public Button cryBtn;

	public Button memberBtn;
	public Button chestBtn;

	/// <summary>
	/// Chat history for the panel's lifetime and source of the big list; nothing here removes
	/// entries.
	/// </summary>
	List<PartyMessageData> messageDatas;

	void Awake()
	{
		// Reset bot msg panel
		bigMessagePanel.gameObject.SetActive(false);
		emojPanel.gameObject.SetActive(false);

		// Initial values use ToString("0") with no decimals, while later updates go through
		// UnitUtil.RoundToString with 1.
		goldTxt.text = Session.myUserData.coin.ToString("0");
		diamondTxt.text = Session.myUserData.diamond.ToString("0");

		Session.myUserData.CoinChanged.AddListener(OnGoldChanged);
		Session.myUserData.DiamondChanged.AddListener(OnDiamondChanged);

		// Chat
		smallMessageOpenBtn.onClick.AddListener(OnClickSmallMessageOpen);
		bigMessageCloseBtn.onClick.AddListener(OnClickBigMessageClose);

		sendBtn.onClick.AddListener(OnClickSend);

		emojBtn.onClick.AddListener(OnClickEmojBtn);
		emojMaskBtn.onClick.AddListener(OnClickEmojMaskBtn);

		happyBtn.onClick.AddListener(OnClickHappyBtn);
		expectBtn.onClick.AddListener(OnClickExpectBtn);
		surprisedBtn.onClick.AddListener(OnClickSurprisedBtn);
		aggrievedBtn.onClick.AddListener(OnClickAggrievedBtn);
		depressedBtn.onClick.AddListener(OnClickDepressedBtn);
		lechBtn.onClick.AddListener(OnClickLechBtn);
		shameBtn.onClick.AddListener(OnClickShameBtn);
		cryBtn.onClick.AddListener(OnClickCryBtn);

		memberBtn.onClick.AddListener(OnClickMemberBtn);
		chestBtn.onClick.AddListener(OnClickChestBtn);

		messageDatas = new List<PartyMessageData>();
		// The preview text and icon stay hidden until the first message arrives.
		smallMessageContentTxt.gameObject.SetActive(false);
		smallMessageContentIcon.gameObject.SetActive(false);
		bigMessageListView.getItemCountDelegate = GetItemCount;
		bigMessageListView.itemRendererForPositionDelegate = ItemRendererForPosition;

		// Chat handling
		PartyController partyController = PartyController.GetInstance();
		partyController.ChatEvent.AddListener(OnReceiveMessage);
	}

	public override void OnPanelClosed()
	{
		base.OnPanelClosed();

		Session.myUserData.CoinChanged.RemoveListener(OnGoldChanged);
		Session.myUserData.DiamondChanged.RemoveListener(OnDiamondChanged);

		smallMessageOpenBtn.onClick.RemoveListener(OnClickSmallMessageOpen);
		bigMessageCloseBtn.onClick.RemoveListener(OnClickBigMessageClose);

		sendBtn.onClick.RemoveListener(OnClickSend);
		emojBtn.onClick.RemoveListener(OnClickEmojBtn);
		emojMaskBtn.onClick.RemoveListener(OnClickEmojMaskBtn);
		happyBtn.onClick.RemoveListener(OnClickHappyBtn);
		expectBtn.onClick.RemoveListener(OnClickExpectBtn);
		surprisedBtn.onClick.RemoveListener(OnClickSurprisedBtn);
		aggrievedBtn.onClick.RemoveListener(OnClickAggrievedBtn);
		depressedBtn.onClick.RemoveListener(OnClickDepressedBtn);
		lechBtn.onClick.RemoveListener(OnClickLechBtn);
		shameBtn.onClick.RemoveListener(OnClickShameBtn);
		cryBtn.onClick.RemoveListener(OnClickCryBtn);
		memberBtn.onClick.RemoveListener(OnClickMemberBtn);
		chestBtn.onClick.RemoveListener(OnClickChestBtn);

		PartyController partyController = PartyController.GetInstance();
		partyController.ChatEvent.RemoveListener(OnReceiveMessage);
	}

	public static PartyPanel Create()
	{
		return PopUpManager.AddPopUp<PartyPanel>("Prefab/UI/Party/PartyPanel", MainCanvas.GetMiddle());
	}

	int GetItemCount()
	{
		return messageDatas.Count;
	}

	ItemRenderer ItemRendererForPosition(int position)
	{
		PartyMessageItem item = bigMessageListView.CreateItemRenderer(String.Empty) as PartyMessageItem;
		item.data = messageDatas[position];
		return item;
	}

	/// <summary>
	/// Stamps the message with the current user id, nickname and local time, sends it, then clears
	/// the input field for text and emoji alike.
	/// </summary>
	void SendMessage(string content, DBAvatar.Emoji emoji)
	{
		var partyMessageData = new PartyMessageData();
		partyMessageData.playerId = Session.connection.userId;
		partyMessageData.playerNickname = Session.myUserData.nick;
		partyMessageData.content = content;
		partyMessageData.emoj = emoji;
		partyMessageData.sendTime = DateTime.Now;

		MessageManager.GetInstance().SendChat(partyMessageData);

		inputField.text = String.Empty;
	}

	public void OnReceiveMessage(PartyMessageData messageData)
	{
		// Both elements are switched on here; Display then hides the icon again for text messages.
		smallMessageContentTxt.gameObject.SetActive(true);
		smallMessageContentIcon.gameObject.SetActive(true);
		PartyMessageUtil.Display(messageData, smallMessageContentTxt, smallMessageContentIcon);
		messageDatas.Add(messageData);
		// The whole list is reloaded after each append so that its count matches messageDatas.
		bigMessageListView.Reload();
	}

	void OnGoldChanged(double value)
	{
		goldTxt.text = UnitUtil.RoundToString(value, 1);
	}

	void OnDiamondChanged(double value)
	{
		diamondTxt.text = UnitUtil.RoundToString(value, 1);
	}

	void OnClickSmallMessageOpen()
	{
		// Preview and history panels are switched as a pair, showing one and hiding the other.
		smallMessagePanel.gameObject.SetActive(false);
		bigMessagePanel.gameObject.SetActive(true);
	}

	void OnClickBigMessageClose()
	{
		smallMessagePanel.gameObject.SetActive(true);
		bigMessagePanel.gameObject.SetActive(false);
	}

	void OnClickSend()
	{
		// Text that fails StringFilter.CheckString is not sent and stays in the input field.
		if (!StringFilter.CheckString(inputField.text))
		{
			return;
		}
		// Text messages still carry the Happy emoji; Display shows the emoji only when content is
		// empty.
		SendMessage(inputField.text, DBAvatar.Emoji.Happy);
	}

	void OnClickEmojBtn()
	{
		// The emoji picker takes the place of the message area until CloseEmojPanel restores it.
		emojPanel.gameObject.SetActive(true);
		messageContainer.gameObject.SetActive(false);
	}

	void OnClickEmojMaskBtn()
	{
		CloseEmojPanel();
	}

	void OnClickHappyBtn()
	{
		CloseEmojPanel();
		// Null content makes Display show this emoji instead of text.
		SendMessage(null, DBAvatar.Emoji.Happy);
	}

	void OnClickExpectBtn()
	{
		CloseEmojPanel();
		SendMessage(null, DBAvatar.Emoji.Expect);
	}

	void OnClickSurprisedBtn()
	{
		CloseEmojPanel();
		SendMessage(null, DBAvatar.Emoji.Surprised);
	}

	void OnClickAggrievedBtn()
	{
		CloseEmojPanel();
		SendMessage(null, DBAvatar.Emoji.Aggrieved);
	}

	void OnClickDepressedBtn()
	{
		CloseEmojPanel();
		SendMessage(null, DBAvatar.Emoji.Depressed);
	}

	void OnClickLechBtn()
	{
		CloseEmojPanel();
		SendMessage(null, DBAvatar.Emoji.Lech);
	}

	void OnClickShameBtn()
	{
		CloseEmojPanel();
		SendMessage(null, DBAvatar.Emoji.Shame);
	}

	void OnClickCryBtn()
	{
		CloseEmojPanel();
		SendMessage(null, DBAvatar.Emoji.Cry);
	}

	void CloseEmojPanel()
	{
		emojPanel.gameObject.SetActive(false);
		messageContainer.gameObject.SetActive(true);
	}

	void OnClickMemberBtn()
	{
		PartyMemberPanel partyMemberPanel = PartyMemberPanel.Create();
		// Create returns the panel before it has data, so Initialize must follow with the current
		// member list.
		partyMemberPanel.Initialize(PartyController.GetInstance().GetPlayerDatas());
	}

	void OnClickChestBtn()
	{
		ChestCreatePanel.Create();
	}
}
