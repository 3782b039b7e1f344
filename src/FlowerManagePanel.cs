/*
 * Lists every available flower, with the counts of unlocked flowers and unlocked garden slots.
 * RefreshPanel reloads the data from FlowerManager, binds the list view's delegates and reloads
 * the view. ItemRendererForPosition fills one FlowerItem per position, and selecting a row opens a
 * FlowerDetailPanel for it. Create keeps one instance in a static field, so the detail panel can
 * refresh or close the same panel.
 */
using ValsaNor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlowerManagePanel : PopUpPanel
{
    public Button closeBtn;
    public Button regularBtn;
    public Button retrieveBtn;

    public Text regularTxt;
    public Text retrieveTxt;
    public Text flowerTxt;
    public Text slotTxt;

    public ListView listView;

    public List<FlowerData> flowerDatas;
    public List<FlowerItem> flowerItems;

    private static FlowerManagePanel instance;

    public override void Show()
    {
        base.Show();
        RefreshPanel();
        closeBtn.onClick.AddListener(OnClickClose);
        retrieveBtn.onClick.AddListener(OnClickRetieveAll);
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        closeBtn.onClick.RemoveListener(OnClickClose);
        retrieveBtn.onClick.RemoveListener(OnClickRetieveAll);
    }

    public void RefreshPanel()
    {
        flowerDatas = ConfigHelper.GetManager<FlowerManager>().GetAvailableDatas();
        // Rebuilt on each refresh and filled as rows are rendered.
        flowerItems = new List<FlowerItem>();
        // The row prefab is registered only on the first refresh; later refreshes reuse it.
        if (!listView.ContainsPrefab(string.Empty))
        {
            var item = FlowerItem.Create(listView.transform);
            listView.AddItemRendererPrefab(item);
        }
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;
        listView.Reload();
        titleTxt.text = Language.GetStr("UI", "G_Tit");
        regularTxt.text = Language.GetStr("UI", "G_RegularLab");
        retrieveTxt.text = Language.GetStr("UI", "G_RetrieveLab");
        // Unlocked over available, for example "3/10".
        flowerTxt.text = ConfigHelper.GetManager<FlowerManager>().GetUnlockedDataNumber() + "/" + flowerDatas.Count;
        slotTxt.text = Garden.instance.GetUnlockedSlotNumber() + "/" + Garden.instance.GetTotalSlotNumber();
    }

    public static FlowerManagePanel Create()
    {
        if (instance == null)
        {
            // A new panel is added only when none is held yet.
            instance = PopUpManager.AddPopUp<FlowerManagePanel>("Prefab/UI/Flower/FlowerManagePanel");
        }
        return instance;
    }

    public int GetItemCount()
    {
        return flowerDatas.Count;
    }

    public ItemRenderer ItemRendererForPosition(int position)
    {
        FlowerItem item = listView.CreateItemRenderer(string.Empty) as FlowerItem;
        item.data = flowerDatas[position];
        flowerItems.Add(item);
        return item;
    }

    public void ItemSelected(ItemRenderer itemRenderer)
    {
        var flowerItem = itemRenderer as FlowerItem;
        var data = flowerItem.flowerData;
        var flowerDetailPanel = FlowerDetailPanel.Create();
        flowerDetailPanel.Show(data);
    }

    public void OnClickClose()
    {
        this.Close();
        SoundManager.PlayEffect("CloseClip");
    }

    public void OnClickRetieveAll()
    {
        // Clears the garden slots and FlowerManager's planted records together; the panel itself
        // is not refreshed here.
        Garden.instance.RetrieveAllFlower();
        ConfigHelper.GetManager<FlowerManager>().RemoveAllPlanted();
        SoundManager.PlayEffect("CloseClip");
    }
}
