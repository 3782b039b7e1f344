/*
 * Sets up a new party room from a name, a duration slider and a capacity slider. The diamond cost
 * is recomputed from the PartyManager formula on every change. Create sends the request, deducts
 * the cost locally, records the spend and locks the panel through its CanvasGroup; the reply comes
 * through MessageManager.MessageGot. On success, the new room data is stored and the game switches
 * to the Party state once the alert is dismissed. On an error, the cost is refunded and the panel
 * is unlocked. The static instance is set by Create and cleared in OnPanelClosed.
 */
using System;
using ValsaNor;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CreatePartyPanel : PopUpPanel
{
    public static CreatePartyPanel instance;

    public InputField inputField;
    public Button closeBtn;
    public RectTransform priceLayout;
    public Text priceTitle;
    public Image priceImg;
    public Text priceNumber;
    public Button confirmBtn;
    public Text confirmTxt;
    public Slider timeSlider;
    public Text timeTitle;
    public Text timeTxt;
    public Slider peopleSlider;
    public Text peopleTitle;
    public Text peopleTxt;
    public Text tipTxt;

    int time;
    int people;
    string roomName;
    private Price price;
    /// <summary>
    /// Holds the amount deducted between sending and the reply, so an error refunds exactly this
    /// value.
    /// </summary>
    private double costValue;

    private void Awake()
    {
        titleTxt.text = Language.GetStr("UI", "Z_InfoLab1");
        confirmTxt.text = Language.GetStr("UI", "AA_Create");
        timeTitle.text = Language.GetStr("UI", "AAa_Tit");
        peopleTitle.text = Language.GetStr("UI", "AAb_Tit");
        priceTitle.text = Language.GetStr("UI", "AA_Cost");
        time = 1;
        people = 2;
        // The default room name puts the player's nick in place of the replace label.
        roomName = Language.GetStr("UI", "AA_DefaultName").Replace(Language.replaceLabel, Session.myUserData.nick);
        timeSlider.value = time;
        peopleSlider.value = people;
        inputField.text = roomName;
        // The listeners are attached only below, so the slider and text assignments above don't
        // run the handlers. The explicit RefreshCost sets the starting price instead.
        RefreshCost();

        timeSlider.onValueChanged.AddListener(OnDragTime);
        peopleSlider.onValueChanged.AddListener(OnDragPeople);
        inputField.onValueChanged.AddListener(OnInputChanged);
        confirmBtn.onClick.AddListener(OnClickCreate);
        closeBtn.onClick.AddListener(OnClickClose);
        MessageManager.GetInstance().MessageGot.AddListener(OnMessageGot);
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        instance = null;
        timeSlider.onValueChanged.RemoveListener(OnDragTime);
        peopleSlider.onValueChanged.RemoveListener(OnDragPeople);
        inputField.onValueChanged.RemoveListener(OnInputChanged);
        confirmBtn.onClick.RemoveListener(OnClickCreate);
        closeBtn.onClick.RemoveListener(OnClickClose);
        MessageManager.GetInstance().MessageGot.RemoveListener(OnMessageGot);
    }

    private void OnDragTime(float value)
    {
        time = (int) value;
        timeTxt.text = time + Language.GetStr("UI", "AAa_Value");
        RefreshCost();
    }

    private void OnDragPeople(float value)
    {
        people = (int) value;
        peopleTxt.text = people + Language.GetStr("UI", "AAb_Value");
        RefreshCost();
    }

    void OnInputChanged(string value)
    {
        roomName = value;
        RefreshCost();
    }

    private void RefreshCost()
    {
        var createCostFml = ConfigHelper.GetManager<PartyManager>().createCostFml;
        // The formula binds h to the time slider and p to the people slider.
        var cost = Auxiliary.FmlParse(createCostFml,
            "h", time.ToString(),
            "p", people.ToString());
        price = new Price(Price.PriceType.Diamond, cost);
        PriceUtil.Display(price, priceNumber, priceImg, priceLayout);
        // Only the confirm label changes when the balance is short; the button stays clickable,
        // and OnClickCreate checks again.
        if (Session.myUserData.Check(price))
        {
            confirmTxt.text = Language.GetStr("UI", "AA_Create");
        }
        else
        {
            confirmTxt.text = Language.GetStr("UI", "AA_NoEnoughDiamond");
        }
    }

    private void OnClickCreate()
    {
        if (StringUtil.Empty(inputField.text))
        {
            AlertPanel.Show(Language.GetStr("UI", "AA_AllWhiteSpace"), AlertPanel.BTN_OK);
            return;
        }

        // The limit counts bytes, as measured by StringUtil.GetByteLength, not characters.
        if (StringUtil.GetByteLength(inputField.text) > 24)
        {
            AlertPanel.Show(Language.GetStr("UI", "AA_TooLong"), AlertPanel.BTN_OK);
            return;
        }

        // When the balance is short, OnNoMoney is passed as the callback; it closes this panel and
        // the party list.
        if (Session.myUserData.Check(price, OnNoMoney))
        {
            var costValueFml = ConfigHelper.GetManager<PartyManager>().costValueFml;
            // The extra value from costValueFml, with c set to the price, is sent truncated to
            // int. Only price.value is deducted locally.
            var extraCost = Auxiliary.FmlParse(costValueFml,
                "c", price.value.ToString());

            MessageManager.GetInstance().SendCreateRoom(inputField.text, time, people, (int) extraCost);
            costValue = price.value;
            Session.myUserData.diamond -= costValue;
            ConfigHelper.GetManager<AchieveManager>()
                .AddAchieveValue(AchieveData.AchieveType.CostDiamond, costValue);
            // Input stays locked until a success or error reply arrives.
            GetComponent<CanvasGroup>().interactable = false;
        }
    }

    void OnNoMoney()
    {
        OnClickClose();
    }

    private void OnMessageGot(CommandReceive cmd, Message message)
    {
        if (cmd == CommandReceive.CreateRoomSucceed)
        {
            AlertPanel.Show(Language.GetStr("UI", "AA_CreateSucceed"),AlertPanel.BTN_OK,delegate(AlertCloseEvent evt)
            {
                // The room data is parsed only after the player dismisses the success alert.
                PartyItemData data = new PartyItemData(message.data);
                PartyController.GetInstance().currentItemData = data;
                ConfigHelper.GetManager<AchieveManager>()
                    .AddAchieveValue(AchieveData.AchieveType.CreateRoomAmt, 1);
                OnClickClose();
                GameController.instance.SetState(GameController.GameState.Party);
            });
        }
        else if (cmd == CommandReceive.CreateRoomError)
        {
            // Refunds the amount deducted in OnClickCreate, takes it back off the spend achievement
            // and unlocks the panel so the player can try again.
            Session.myUserData.diamond += costValue;
            ConfigHelper.GetManager<AchieveManager>()
                .AddAchieveValue(AchieveData.AchieveType.CostDiamond, -costValue);
            costValue = 0;
            GetComponent<CanvasGroup>().interactable = true;
            AlertPanel.Show(Language.GetStr("UI", "AA_CreateError"),AlertPanel.BTN_OK);
        }
    }

    private void OnClickClose()
    {
        Close();
        // The party list, if open, is closed as well.
        if (PartyListPanel.instance != null)
        {
            PartyListPanel.instance.Close();
        }
    }

    public static CreatePartyPanel Create()
    {
        instance = PopUpManager.AddPopUp<CreatePartyPanel>("Prefab/UI/Party/CreatePartyPanel");
        return instance;
    }
}
