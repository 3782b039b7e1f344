/*
 * Create reads ControlManager's base rate and added bonus to fill the labels for the chosen rate.
 * OnPanelShown fetches that rate's bonus sources and fills the list. Show all opens
 * GardenStateDetailPanel with every source.
 */
using System;
using System.Collections.Generic;
using ValsaNor;
using static ValsaNor.CallBackUtil;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Breakdown popup for one garden rate, selected by rateKind. It shows the base value, the added bonus
/// and up to 4 bonus sources.
/// </summary>
public class GardenStatePanel : PopUpPanel {

    /// <summary>
    /// These values must match the strings sent by ControlPanel's rate buttons.
    /// </summary>
    public const string COINPERSON = "coinPerson";
    public const string PERSON = "person";
    public Button ShowAllBtn;
    public Image icon;
    public Text leftLabel;
    public Text rightLabel;
    public Text bonusLabel;
    public ListView listView;
    public List<ControlData> additionList;
    string rateKind;

    /// <summary>
    /// Any rateKind other than the two constants creates no popup and returns null.
    /// </summary>
    public static GardenStatePanel Create(string rateKind) {
        if (rateKind == COINPERSON) {
            GardenStatePanel panel = PopUpManager.AddPopUp<GardenStatePanel>("Prefab/UI/Control/GardenStatePanel");
            panel.titleTxt.text = Language.GetStr("UI", "F_CoinPersonBtn0");
            SpriteCache.GetSprite("Sprite/Icon/Coin_Free", "Coin_Free", (Sprite sprite) => {
                panel.icon.sprite = sprite;
            });
            // Language.replaceLabel in the localized text is replaced by the rounded base rate.
            panel.leftLabel.text = Language.GetStr("UI", "F_CoinPersonBtn1").Replace(Language.replaceLabel, UnitUtil.RoundToString(ControlManager.GetGardenData().GetCoinPerson(), 1));
            float addition = ControlManager.GetCoinPersonAddition();
            string rightStr = UnitUtil.RoundToString(addition, 1);
            // The bonus gets a leading "+" unless its rounded text is exactly "0", in which case
            // the label is empty.
            panel.rightLabel.text = rightStr.Equals("0") ? string.Empty : "+" + rightStr;
            panel.rightLabel.color = new Color32(0, 255, 0, 255);
            panel.rateKind = rateKind;
            // The placeholder is removed, and "None" is appended only when the unrounded addition
            // equals 0. This test differs from the rounded-text check on rightLabel.
            panel.bonusLabel.text = Language.GetStr("UI", "F_IncreaseSource").Replace(Language.replaceLabel, string.Empty) + (addition.Equals(0) ? "  " + Language.GetStr("UI", "None") : string.Empty);
            return panel;
        } else if (rateKind == PERSON) {
            GardenStatePanel panel = PopUpManager.AddPopUp<GardenStatePanel>("Prefab/UI/Control/GardenStatePanel");
            panel.titleTxt.text = Language.GetStr("UI", "F_PersonBtn0");
            SpriteCache.GetSprite("Sprite/Icon/SuperPower1", "SuperPower1", (Sprite sprite) => {
                panel.icon.sprite = sprite;
            });
            // The base person rate is multiplied by 60, as in ControlPanel's display, while the
            // addition below is shown unscaled.
            panel.leftLabel.text = Language.GetStr("UI", "F_PersonBtn1").Replace(Language.replaceLabel, UnitUtil.RoundToString(ControlManager.GetGardenData().GetPerson() * 60, 1));
            float addition = ControlManager.GetPersonAddition();
            string rightStr = UnitUtil.RoundToString(addition, 1);
            panel.rightLabel.text = rightStr.Equals("0") ? string.Empty : "+" + rightStr;
            panel.rightLabel.color = new Color32(0, 255, 0, 255);
            panel.rateKind = rateKind;
            panel.bonusLabel.text = Language.GetStr("UI", "F_IncreaseSource").Replace(Language.replaceLabel, string.Empty) + (addition.Equals(0) ? "  " + Language.GetStr("UI", "None") : string.Empty);
            return panel;
        }

        return null;
    }

    /// <summary>
    /// rateKind is set in Create after AddPopUp returns, so the list is read here rather than earlier.
    /// </summary>
    public override void OnPanelShown() {
        base.OnPanelShown();

        if (rateKind == COINPERSON) {
            additionList = ControlManager.GetCoinPersonAdditionList();
        } else if (rateKind == PERSON) {
            additionList = ControlManager.GetPersonAdditionList();
        }

        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;

        listView.Reload();
        ShowAllBtn.onClick.AddListener(OnShowAllClick);

        ShowAllBtn.GetComponent<Text>().color = new Color32(94, 114, 216, 255);
    }

    int GetItemCount() {
        // Fewer than 4 sources are all shown and Show all is hidden. With 4 or more, only the
        // first 4 are shown and the button appears: 6 sources give 4 rows.
        if (additionList.Count < 4) {
            ShowAllBtn.gameObject.SetActive(false);
            return additionList.Count;
        }
        ShowAllBtn.gameObject.SetActive(true);
        return 4;
    }

    ItemRenderer ItemRendererForPosition(int position) {
        ControlData controlData = additionList[position];

        ItemRenderer itemRenderer = listView.CreateItemRenderer(string.Empty);
        itemRenderer.data = controlData;

        return itemRenderer;
    }

    void ItemSelected(ItemRenderer itemRenderer) {
        return;
    }

    void OnDestroy() {
        if (ShowAllBtn != null) {
            ShowAllBtn.onClick.RemoveListener(OnShowAllClick);
        }
    }

    public void OnShowAllClick() {
        // Hands over the full list, not only the rows shown here.
        GardenStateDetailPanel.Create(additionList);
    }

}
