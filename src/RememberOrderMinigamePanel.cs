/*
 * Board for the remember-order minigame. Reload stores the flower ids and click handler, registers
 * a MinigameBox prefab with the list view once, and wires the view's delegates. The view then asks
 * for the item count and for one renderer per position, and each tile is placed under the anchor
 * at the same index. A selection is passed to the handler, followed by a click sound.
 */
using ValsaNor;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RememberOrderMinigamePanel : MinigamePanel
{
    #region Fields
    /// <summary>
    /// Set through the instance property, which also updates MinigamePanel.instance.
    /// </summary>
    public static RememberOrderMinigamePanel _instance;

    public ListView listView;
    public List<MinigameBox> minigameBoxes = new List<MinigameBox>();
    public List<Transform> minigameBoxAnchors;

    public Action<MinigameBox> onClickBox;

    public List<string> flowerIds;
    #endregion Fields

    #region Properties
    public static RememberOrderMinigamePanel instance
    {
        get
        {
            return _instance;
        }
        set
        {
            MinigamePanel.instance = value;
            _instance = value;
        }
    }
    #endregion Properties

    #region Methods
    public void Reload(List<string> flowerIds, Action<MinigameBox> onClickBox)
    {
        this.flowerIds = flowerIds;
        this.onClickBox = onClickBox;
        // The tile prefab is registered only once, under the empty-string key that
        // ItemRendererForPosition asks for.
        if (!listView.ContainsPrefab(string.Empty))
        {
            var prefab = MinigameBox.Create(listView.transform);
            listView.AddItemRendererPrefab(prefab);
        }
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;
        minigameBoxes.Clear();
        listView.Reload();
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // Clears the list view's items when the panel closes.
        listView.Clear();
    }
    public static RememberOrderMinigamePanel Create()
    {
        return instance = ResourceManager.Instantiate<RememberOrderMinigamePanel>("Prefab/UI/Minigame", "RememberOrderMinigamePanel", MainCanvas.GetMiddle());
    }

    public int GetItemCount()
    {
        return flowerIds.Count;
    }

    public ItemRenderer ItemRendererForPosition(int position)
    {
        var box = listView.CreateItemRenderer(string.Empty) as MinigameBox;
        // There must be at least as many anchors as flower ids, or indexing fails.
        box.transform.SetParent(minigameBoxAnchors[position]);
        box.data = flowerIds[position];
        // Reload clears this list first, so it holds only the current tiles.
        minigameBoxes.Add(box);
        return box;
    }

    public void ItemSelected(ItemRenderer itemRenderer)
    {
        // With no handler set, selections are ignored and no sound plays.
        if (onClickBox == null)
            return;

        onClickBox(itemRenderer as MinigameBox);

        SoundManager.PlayEffect("BtnClip");
    }

    public void MaskFadeIn()
    {
        GetComponent<Animator>().Play("MaskFadeIn", 0, 0);
    }
    public void MaskFadeOut()
    {
        GetComponent<Animator>().Play("MaskFadeOut", 0, 0);
    }
    #endregion Methods
}
