/*
 * Popup listing every ControlData passed to Create, with one renderer per item and no action on
 * selection. The list view is wired and reloaded in OnPanelShown, reading the list that Create
 * stored.
 */
using UnityEngine;
using ValsaNor;
using UnityEngine.UI;
using static ValsaNor.CallBackUtil;
using System.Collections.Generic;

public class GardenStateDetailPanel : PopUpPanel {

    public ListView listView;
    List<ControlData> additionList;

    public static GardenStateDetailPanel Create(List<ControlData> additionList) {
        GardenStateDetailPanel panel = PopUpManager.AddPopUp<GardenStateDetailPanel>("Prefab/UI/Control/GardenStateDetailPanel");
        // Only the reference is stored, so the count and items are read from the caller's list
        // when the list view reloads.
        panel.additionList = additionList;
        return panel;
    }

    public override void OnPanelShown() {
        base.OnPanelShown();

        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;

        listView.Reload();
    }

    int GetItemCount() {
        return additionList.Count;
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
}
