/*
 * Shows a chest reward one kind at a time: coins first, then diamonds, then flowers, one flower
 * per panel. SetData displays the first kind with a positive amount and keeps what is left in the
 * diamond and flowers fields. Close then calls Create with that remainder, so a mixed reward
 * becomes a chain of popups that ends when nothing is left.
 */
using System.Collections.Generic;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class ChestAwardPanel : PopUpPanel
{
    public Button closeBtn;
    public Button confirmBtn;
    public Text confirmTxt;
    public Image icon;
    public Text awardTxt;

    private double coin, diamond;
    private string[] flowers;

    private void Awake()
    {
        confirmTxt.text = Language.GetStr("Common", "Confirm");
        confirmBtn.onClick.AddListener(Close);
        closeBtn.onClick.AddListener(Close);
        SoundManager.PlayEffect("SkillClip");
    }

    private void OnDestroy()
    {
        confirmBtn.onClick.RemoveListener(Close);
        closeBtn.onClick.RemoveListener(Close);
    }

    /// <summary>
    /// Example: coin 100, diamond 5 and two flowers show x100 here and keep 5 and both flowers.
    /// This panel's Close opens a diamond panel that keeps both flowers. Each later Close opens a
    /// panel for the next flower until the array is empty.
    /// </summary>
    private void SetData(double coin, double diamond, string[] flowers)
    {
        if (coin > 0)
        {
            icon.sprite = PriceUtil.GetSprite(Price.PriceType.Coin);
            awardTxt.text = "x" + UnitUtil.RoundToString(coin);
            this.diamond = diamond;
            this.flowers = flowers;
            return;
        }

        if (diamond > 0)
        {
            icon.sprite = PriceUtil.GetSprite(Price.PriceType.Diamond);
            awardTxt.text = "x" + UnitUtil.RoundToString(diamond);
            // Diamonds are shown now, so they are cleared here and Close moves on to the flowers
            // only.
            this.diamond = 0;
            this.flowers = flowers;
            return;
        }

        // Only the first id is shown. The copy without it is stored, so each Close reopens for the
        // next flower.
        if (flowers != null && flowers.Length > 0)
        {
            List<string> remainingFlowers = new List<string>(flowers);
            FlowerData flowerData = ConfigHelper.GetManager<FlowerManager>().GetData(remainingFlowers[0]);
            remainingFlowers.RemoveAt(0);
            FlowerUtil.GetSprite(icon, flowerData.id);
            awardTxt.text = FlowerUtil.GetName(flowerData.id) + " x1";
            this.flowers = remainingFlowers.ToArray();
            return;
        }

        // Reached when no amount is positive. It shows the coin icon with the given coin value and
        // leaves nothing for Close to chain.
        icon.sprite = PriceUtil.GetSprite(Price.PriceType.Coin);
        awardTxt.text = "x" + UnitUtil.RoundToString(coin);
        this.diamond = diamond;
        this.flowers = flowers;
    }

    public override void Close()
    {
        // The next panel is created only after base.Close has run for this one.
        base.Close();
        if (diamond > 0)
        {
            Create(0, diamond, flowers);
        }
        else if (flowers != null && flowers.Length > 0)
        {
            Create(0, 0, flowers);
        }
    }


    /// <summary>
    /// Wraps a diamond-only reward with no coins and no flowers.
    /// </summary>
    public static ChestAwardPanel Create(int diamond)
    {
        ChestAwardPanel panel = PopUpManager.AddPopUp<ChestAwardPanel>("Prefab/UI/Party/ChestAwardPanel");
        panel.SetData(0, diamond, null);
        return panel;
    }

    public static ChestAwardPanel Create(double coin, double diamond, string[] flowers = null)
    {
        ChestAwardPanel panel = PopUpManager.AddPopUp<ChestAwardPanel>("Prefab/UI/Party/ChestAwardPanel");
        panel.SetData(coin, diamond, flowers);
        return panel;
    }
}
