/*
 * Lets the player set up a party chest: a diamond prize typed into the input field, a count from
 * the slider and a type from three toggles. The typed prize is capped at the player's diamond
 * balance. Confirm requires at least MIN_DIAMOND and a passing balance check before it sends the
 * create request. The cost is deducted locally at once and kept in the static costDiamond, so
 * GetBackCost can return it after the panel is gone. Confirm also adds the spend and the
 * chest-creation counts to the achievements.
 */
using System;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class ChestCreatePanel : PopUpPanel
{
    public Button closeBtn;
    public InputField inputField;
    public Slider slider;
    public Text sliderTitleTxt;
    public Text sliderContentTxt;
    public Toggle luckyToggle;
    public Toggle numberToggle;
    public Toggle colorToggle;
    public Text luckyTxt;
    public Text numberTxt;
    public Text colorTxt;
    public Text desc;
    public RectTransform priceLayout;
    public Image priceIcon;
    public Text priceTitleTxt;
    public Text priceContentTxt;
    public Button confirmBtn;
    public Text confirmTxt;
    public Text tipTxt;
    /// <summary>
    /// awardNumber starts at 1 and changes only in OnSliderChanged; awardDiamond comes only from
    /// the input field.
    /// </summary>
    private int awardDiamond, awardNumber = 1;
    PartyChest.Type chestType;
    public const int MIN_DIAMOND = 20;
    /// <summary>
    /// Static, so it outlives the panel. It holds the last deducted prize until GetBackCost refunds
    /// it.
    /// </summary>
    private static int costDiamond;

    private void Awake()
    {
        tipTxt.text = Language.GetStr("UI", "Yb_Tit");
        sliderTitleTxt.text = Language.GetStr("UI", "Yb_SliderTit");
        luckyTxt.text = Language.GetStr("UI", "Yb_Lucky");
        numberTxt.text = Language.GetStr("UI", "Yb_GuessNumber");
        colorTxt.text = Language.GetStr("UI", "Yb_GuessColor");
        confirmTxt.text = Language.GetStr("Common", "Confirm");
        priceTitleTxt.text = Language.GetStr("UI", "AA_Cost");
        inputField.onValueChanged.AddListener(OnInputFieldChanged);
        slider.onValueChanged.AddListener(OnSliderChanged);
        luckyToggle.onValueChanged.AddListener(OnClickLuckyToggle);
        numberToggle.onValueChanged.AddListener(OnClickNumberToggle);
        colorToggle.onValueChanged.AddListener(OnClickColorToggle);
        confirmBtn.onClick.AddListener(OnClickConfirm);
        closeBtn.onClick.AddListener(OnClickClose);
        luckyToggle.isOn = true;
        // Setting isOn raises no change event if the toggle is already on, so the handler is
        // called directly to set chestType and the description.
        OnClickLuckyToggle(luckyToggle.isOn);
        // Setting the text raises onValueChanged, which runs OnInputFieldChanged and shows the
        // initial price of 20.
        inputField.text = MIN_DIAMOND.ToString();
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        inputField.onValueChanged.RemoveListener(OnInputFieldChanged);
        slider.onValueChanged.RemoveListener(OnSliderChanged);
        luckyToggle.onValueChanged.RemoveListener(OnClickLuckyToggle);
        numberToggle.onValueChanged.RemoveListener(OnClickNumberToggle);
        colorToggle.onValueChanged.RemoveListener(OnClickColorToggle);
        confirmBtn.onClick.RemoveListener(OnClickConfirm);
        closeBtn.onClick.RemoveListener(OnClickClose);
    }

    public static ChestCreatePanel Create()
    {
        return PopUpManager.AddPopUp<ChestCreatePanel>("Prefab/UI/Party/ChestCreatePanel");
    }

    private void OnInputFieldChanged(string content)
    {
        // The listener is detached while the text is rewritten, since setting inputField.text
        // would otherwise re-enter this method.
        inputField.onValueChanged.RemoveListener(OnInputFieldChanged);
        // Empty or non-numeric input leaves awardDiamond at 0, because TryParse writes 0 when it
        // fails.
        int.TryParse(content, out awardDiamond);
        if (awardDiamond > Session.myUserData.diamond)
        {
            // Example: with a balance of 50, typing 80 rewrites the field to 50. A fractional
            // balance is truncated by the cast.
            awardDiamond = (int) Session.myUserData.diamond;
        }

        inputField.text = awardDiamond.ToString();
        inputField.onValueChanged.AddListener(OnInputFieldChanged);
        Price price = new Price(Price.PriceType.Diamond, awardDiamond);
        PriceUtil.Display(price, priceContentTxt, priceIcon, priceLayout);
    }

    private void OnSliderChanged(float value)
    {
        // The float slider value is truncated, so 2.9 counts as 2.
        awardNumber = (int) value;
        sliderContentTxt.text = awardNumber + Language.GetStr("UI", "Yb_SliderValueLab");
    }

    private void OnClickLuckyToggle(bool value)
    {
        if (value)
        {
            chestType = PartyChest.Type.Lucky;
            desc.text = Language.GetStr("UI", "Yb_LuckyDesc");
        }
    }

    private void OnClickNumberToggle(bool value)
    {
        if (value)
        {
            chestType = PartyChest.Type.Number;
            desc.text = Language.GetStr("UI", "Yb_GuessNumberDesc");
        }
    }

    private void OnClickColorToggle(bool value)
    {
        if (value)
        {
            chestType = PartyChest.Type.Color;
            desc.text = Language.GetStr("UI", "Yb_GuessColorDesc");
        }
    }

    private void OnClickConfirm()
    {
        // A prize below 20, including 0 from bad input, only raises an alert.
        if (awardDiamond < MIN_DIAMOND)
        {
            AlertPanel.Show(Language.GetStr("UI", "Yb_Minimum"), AlertPanel.BTN_OK);
            return;
        }

        // If the check fails, nothing more happens here and the panel stays open.
        if (Session.myUserData.Check(new Price(Price.PriceType.Diamond, awardDiamond)))
        {
            Vector3 pos = PartyBackground.instance.myPlayer.transform.position;
            // The chest is placed near the player's character, offset at random by up to one unit
            // on x and on y.
            pos += new Vector3(UnityEngine.Random.Range(-1f,1f), UnityEngine.Random.Range(-1f, 1f), 0);

            MessageManager.GetInstance().SendCreateChest(awardNumber, awardDiamond, chestType, pos);
            // The amount is stored before it is deducted, so GetBackCost can give back exactly
            // this prize.
            costDiamond = awardDiamond;
            Session.myUserData.diamond -= awardDiamond;
            ConfigHelper.GetManager<AchieveManager>()
                .AddAchieveValue(AchieveData.AchieveType.CostDiamond, awardDiamond);
            ConfigHelper.GetManager<AchieveManager>()
                .AddAchieveValue(AchieveData.AchieveType.CreateChestAmt, 1);
            // Each chest type adds to its own creation counter, next to the general CreateChestAmt
            // count.
            switch (chestType)
            {
                case PartyChest.Type.Lucky:
                    ConfigHelper.GetManager<AchieveManager>()
                        .AddAchieveValue(AchieveData.AchieveType.CreateLuckyChestAmt, 1);
                    break;
                case PartyChest.Type.Number:
                    ConfigHelper.GetManager<AchieveManager>()
                        .AddAchieveValue(AchieveData.AchieveType.CreateGuessNumberChestAmt, 1);
                    break;
                case PartyChest.Type.Color:
                    ConfigHelper.GetManager<AchieveManager>()
                        .AddAchieveValue(AchieveData.AchieveType.CreateGuessColorChestAmt, 1);
                    break;
            }

            Close();
        }
    }

    /// <summary>
    /// Refunds the stored amount once and then zeroes it, so repeated calls add the diamonds back
    /// only one time.
    /// </summary>
    public static void GetBackCost()
    {
        if (costDiamond > 0)
        {
            Session.myUserData.diamond += costDiamond;
            costDiamond = 0;
        }
    }

    private void OnClickClose()
    {
        Close();
    }
}
