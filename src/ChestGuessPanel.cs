/*
 * Lets the player guess the answer to a color or number chest. Show stores the chest data, sets up
 * the input for the chest type and wires the buttons. A correct guess sends an award request for
 * the chest id. A wrong guess uses up a chance tracked by PartyChestAwardManager; when none are
 * left, the panel closes and the chest is disabled. The panel also closes when PartyController
 * reports an award for the same chest id.
 */
using System;
using ValsaNor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChestGuessPanel : PopUpPanel
{
    public Button closeBtn;
    public Button confirmBtn;
    public Text confirmTxt;
    public Image rewardIcon;
    public InputField inputField;
    public Text desc;
    
    private PartyChestData chestData;
    
    private void Awake()
    {
        // The listener is added in Awake and removed in OnDestroy; an award for this panel's chest
        // closes it.
        PartyController.GetInstance().ChestAwarded.AddListener(OnChestAward);
    }

    private void OnDestroy()
    {
        PartyController.GetInstance().ChestAwarded.RemoveListener(OnChestAward);
    }

    /// <summary>
    /// Show must be called before any input, since OnClickConfirm and OnChestAward read chestData.
    /// Its listeners are added on each call and removed in OnPanelClosed.
    /// </summary>
    public void Show(PartyChestData chestData)
    {
        this.chestData = chestData;
        Show();
        if (chestData.chestType == PartyChest.Type.Color)
        {
            // The callback sizes the icon from the flower's manageSize in FlowerManager.
            FlowerUtil.GetSprite(rewardIcon,chestData.info,delegate()
            {
                rewardIcon.SetSizeDelta(ConfigHelper.GetManager<FlowerManager>().GetData(chestData.info).manageSize);
            });
            rewardIcon.gameObject.SetActive(true);
            titleTxt.text = Language.GetStr("UI","Yb_GuessColor");
            desc.text = Language.GetStr("UI","Y_GuessColorDesc");
            // Color guesses are free text of up to 30 characters.
            inputField.contentType = InputField.ContentType.Standard;
            inputField.characterLimit = 30;
        }else if (chestData.chestType == PartyChest.Type.Number)
        {
            rewardIcon.gameObject.SetActive(false);
            titleTxt.text = Language.GetStr("UI","Yb_GuessNumber");
            desc.text = Language.GetStr("UI","Y_GuessNumberDesc");
            inputField.contentType = InputField.ContentType.IntegerNumber;
            // Number guesses are a single integer character.
            inputField.characterLimit = 1;
        }
        inputField.onValueChanged.AddListener(OnInputFieldChanged);
        confirmBtn.onClick.AddListener(OnClickConfirm);
        closeBtn.onClick.AddListener(OnClickClose);
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        inputField.onValueChanged.RemoveListener(OnInputFieldChanged);
        confirmBtn.onClick.RemoveListener(OnClickConfirm);
        closeBtn.onClick.RemoveListener(OnClickClose);
    }

    public static ChestGuessPanel Create()
    {
        return ResourceManager.Instantiate<ChestGuessPanel>("Prefab/UI/Party","ChestGuessPanel",MainCanvas.GetMiddle());
    }

    private void OnInputFieldChanged(string value)
    {
        // An empty field greys out the confirm button and disables it. Any text enables it again
        // and clears the material.
        if (string.IsNullOrEmpty(value))
        {
            confirmBtn.interactable = false;
            confirmBtn.targetGraphic.material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
        }
        else
        {
            confirmBtn.interactable = true;
            confirmBtn.targetGraphic.material = null;
        }
        
    }

    private void OnClickConfirm()
    {
        bool isRight = false;
        if (chestData.chestType == PartyChest.Type.Color)
        {
            // Correct only on an exact, case-sensitive match with the localized name under
            // "Flower" plus info; surrounding spaces make it wrong.
            isRight = inputField.text.Equals(Language.GetStr("FlowerColor","Flower"+chestData.info));
        }else if (chestData.chestType == PartyChest.Type.Number)
        {
            // The answer is the last character of info, so info "1234" expects "4".
            isRight = inputField.text.Equals(chestData.info[chestData.info.Length - 1].ToString());
        }

        if (isRight)
        {
            MessageManager.GetInstance().SendChestAward(chestData.chestId);
        }
        else
        {
            // The chance is reduced before the remaining count is read, so the alert shows the
            // count left after this miss.
            PartyChestAwardManager.GetInstance().ReduceChance(chestData.chestId);
            string tip = Language.GetStr("UI","Y_GuessWrong");
            int chance = PartyChestAwardManager.GetInstance().GetRemainChance(chestData.chestId);
            tip = tip.Replace(Language.replaceLabel, chance.ToString());
            AlertPanel.Show(tip,AlertPanel.BTN_OK);
            if (chance == 0)
            {
                Close();
                // The chest is disabled only if the background returns it as a PartyGuessChest.
                PartyGuessChest chest = PartyBackground.instance.GetChest(chestData.chestId) as PartyGuessChest;
                if( chest!= null)
                    chest.Disable();
            }
        }
    }

    private void OnChestAward(long chestId)
    {
        if (chestId == chestData.chestId)
        {
            Close();
        }
    }

    private void OnClickClose()
    {
        Close();
    }
}
