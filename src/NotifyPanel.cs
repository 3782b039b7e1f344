/*
 * A pop-up that lists announcements. Awake connects the list view to notifyDatas and subscribes to
 * NotifyManager.Updated. Each time the panel is shown it requests the announcements again. Each
 * update copies the manager's list and reloads the view. OnDestroy removes the subscription.
 */
using System.Collections.Generic;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class NotifyPanel : PopUpPanel
{
    public Text title;
    public Text returntext;
    public Text notifytitle;
    public Text notifydate;
    public Text notifycontent;
    public Button returnBtn;
    public ListView contentview;
    public List<NotifyData> notifyDatas;

    // Use this for initialization
    void Awake()
    {
        title.text = Language.GetStr("UI", "R_Tit");
        returntext.text = Language.GetStr("UI", "Ba_ConfirmLab");
        contentview.getItemCountDelegate = GetItemCount;
        contentview.itemRendererForPositionDelegate = NotifyItemRendererForPosition;
        // NotifyManager is shared and outlives the panel, so OnDestroy removes this handler again.
        NotifyManager.GetInstance().Updated.AddListener(OnNotifyUpdated);

        returnBtn.onClick.AddListener(() =>
        {
            this.Close();
            SoundManager.PlayEffect("CloseClip");
        });
    }

    void OnDestroy()
    {
        NotifyManager.GetInstance().Updated.RemoveListener(OnNotifyUpdated);
        returnBtn.onClick.RemoveAllListeners();
    }

    public override void OnPanelShown()
    {
        base.OnPanelShown();
        // The rows appear only after the download finishes and Updated fires.
        NotifyManager.GetInstance().Request();
    }

    void OnNotifyUpdated()
    {
        notifyDatas = NotifyManager.GetInstance().GetDataList();
        contentview.Reload();
    }

    ItemRenderer NotifyItemRendererForPosition(int position)
    {
        var item = contentview.CreateItemRenderer(string.Empty);
        // Assigning data makes the NotifyItem fill its labels and start any image download.
        item.data = notifyDatas[position];
        return item;
    }

    int GetItemCount()
    {
        // notifyDatas is null until the first update, so the view shows no rows until then.
        return notifyDatas == null ? 0 : notifyDatas.Count;
    }

    public static NotifyPanel Create()
    {
        // Loads the panel prefab from this resource path through PopUpManager.
        return PopUpManager.AddPopUp<NotifyPanel>("Prefab/UI/Social/NotifyPanel");
    }
}
