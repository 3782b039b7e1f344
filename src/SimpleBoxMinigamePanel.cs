/*
 * Runs a box minigame in which each flower id gets a MinigameBox placed on the anchor with the
 * same index. Reload stores the ids and the click callback, registers one box prefab with the
 * ListView under the empty key and points its count, renderer and selection delegates at this
 * panel. The ListView then calls back into this panel to build the boxes. The static instance
 * setter also updates MinigamePanel.instance.
 */
using System;
using System.Collections.Generic;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SimpleBoxMinigamePanel : MinigamePanel
{
    public static SimpleBoxMinigamePanel _instance;

    /// <summary>
    /// This hides the base property; assigning through it keeps both statics pointing at the same
    /// panel.
    /// </summary>
    public new static SimpleBoxMinigamePanel instance
    {
        get { return _instance; }
        set { MinigamePanel.instance = _instance = value; }
    }

    public ListView listView;
    public CanvasGroup containerCanvas;
    public List<Transform> minigameBoxAnchors;
    public List<string> flowerIds;
    public List<MinigameBox> minigameBoxes = new List<MinigameBox>();
    public Action<MinigameBox> onClickBox;

    public void Reload(List<string> flowerIds, Action<MinigameBox> onClickBox)
    {
        this.flowerIds = flowerIds;
        this.onClickBox = onClickBox;
        // The prefab is registered only once per ListView, on the first Reload.
        if (!listView.ContainsPrefab(string.Empty))
        {
            MinigameBox itemRenderer = MinigameBox.Create(listView.transform);
            listView.AddItemRendererPrefab(itemRenderer);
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
        listView.Clear();
    }

    public static SimpleBoxMinigamePanel Create()
    {
        return instance = ResourceManager.Instantiate<SimpleBoxMinigamePanel>(
            "Prefab/UI/Minigame",
            "SimpleBoxMinigamePanel",
            MainCanvas.GetMiddle());
    }

    /// <summary>
    /// flowerIds must be set by Reload before the ListView asks for the count.
    /// </summary>
    public int GetItemCount()
    {
        return flowerIds.Count;
    }

    public ItemRenderer ItemRendererForPosition(int position)
    {
        MinigameBox itemRenderer = listView.CreateItemRenderer(string.Empty) as MinigameBox;
        // minigameBoxAnchors needs at least as many entries as flowerIds. The local transform is
        // reset so each box sits exactly on its anchor.
        itemRenderer.transform.SetParent(minigameBoxAnchors[position]);
        itemRenderer.transform.localScale = Vector3.one;
        itemRenderer.transform.localPosition = Vector3.zero;
        itemRenderer.transform.localEulerAngles = Vector3.zero;
        itemRenderer.data = flowerIds[position];
        // Reload clears minigameBoxes first, so it holds only this round's boxes.
        minigameBoxes.Add(itemRenderer);
        return itemRenderer;
    }

    public void ItemSelected(ItemRenderer itemRenderer)
    {
        // Clicks are ignored when no callback was given.
        if (onClickBox == null)
            return;
        onClickBox(itemRenderer as MinigameBox);
    }


    public void ContainerFadeIn()
    {
        // The container is hidden now and shown again through DelayCall while the animator plays
        // the fade-in.
        containerCanvas.gameObject.SetActive(false);
        DelayCall.Call(delegate() { containerCanvas.gameObject.SetActive(true); });
        GetComponent<Animator>().Play("ContainerFadeIn");
    }

    public void ContainerFadeOut()
    {
        GetComponent<Animator>().Play("ContainerFadeOut");
    }
}
