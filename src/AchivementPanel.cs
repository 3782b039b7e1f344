/*
 * Popup that lists every achievement group in a ListView and scrolls toward the first claimable
 * one when shown. Awake takes the group list, loads saved progress into the groups, then fills the
 * list. OnPanelShown picks a target index, ScrollTo turns it into a normalized scroll position,
 * and FixedUpdate eases the ScrollRect toward it.
 */
using System.Collections.Generic;
using UnityEngine;
using ValsaNor;
using UnityEngine.UI;


public class AchivementPanel : PopUpPanel
{
    public ListView listView;
    public Button closeBtn;
    public ScrollRect scrollRect;
    private bool isMove;
    private float endPosition;
    List<AchieveItemData> achieveItemDataList;
    public static AchivementPanel Create()
    {
        return PopUpManager.AddPopUp<AchivementPanel>("Prefab/UI/Achievement/AchivementPanel");
    }
    private void Awake()
    {
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;
        achieveItemDataList = ConfigHelper.GetManager<AchieveManager>().GetItemList();
        ConfigHelper.GetManager<AchieveManager>().Load();
        listView.Reload();
        titleTxt.text = Language.GetStr("UI", "M_Tit");
        closeBtn.onClick.AddListener(delegate ()
        {
            Close(); SoundManager.PlayEffect("CloseClip");
        });
    }

    public override void OnPanelShown()
    {
        base.OnPanelShown();
        int index = ConfigHelper.GetManager<AchieveManager>().TopRewardIndex();
        // -1 means nothing to claim; index 0 is skipped too, and ScrollTo(0) would only target the
        // top, which is 1.
        if (index > 0)
        {
            ScrollTo(index);
        }
    }

    private void ItemSelected(ItemRenderer itemRenderer)
    {
    }

    private ItemRenderer ItemRendererForPosition(int position)
    {
        var data = achieveItemDataList[position];
        var ir = listView.CreateItemRenderer(string.Empty);
        ir.data = data;
        return ir;
    }

    private int GetItemCount()
    {
        return achieveItemDataList.Count;
    }

    void FixedUpdate()
    {
        if (!isMove) return;

        if (Mathf.Abs(scrollRect.verticalNormalizedPosition - endPosition) < 0.001f)
        {
            scrollRect.verticalNormalizedPosition = endPosition;
            isMove = false;
        }
        else
        {
            // Closes deltaTime*10 of the remaining gap each step; the branch above snaps once
            // within 0.001 so isMove clears.
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, endPosition, GameTime.deltaTime * 10);
        }
    }

    public void ScrollTo(int position)
    {
        isMove = true;
        // 1 is the top of a vertical ScrollRect. Example: 20 rows, position 5 gives 1 - 5/(20 -
        // 4.7) ≈ 0.673; results below 0 are clamped to the bottom.
        endPosition = 1 - (float)position / ((float)achieveItemDataList.Count - GetScrollOffset());
        endPosition = Mathf.Max(endPosition, 0);
    }

    protected virtual float GetScrollOffset()
    {
        return 4.7f;
    }
}
