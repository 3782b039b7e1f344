/*
 * A garden chest popup that trades watching an ad for a lottery. Clicking asks for confirmation.
 * On OK, if an ad is ready, the ad time is saved, the Save animation plays and the ad is shown; an
 * ad that reports success opens the lottery panel.
 */
using System;
using ValsaNor;
using UnityEngine;

public class GardenChest : PopUpPanel
{
    public static GardenChest Create(Transform parent)
    {
        GardenChest component = ResourceManager.Instantiate<GardenChest>("Prefab/Garden", "GardenChest", parent);
        return component;
    }

    public void OnClick()
    {
        AlertPanel.Show(Language.GetStr("Object", "Chest"), AlertPanel.BTN_CANCEL_OK, OnAlertClose);
    }
    private void OnAlertClose(AlertCloseEvent evt)
    {
        if (evt.detail == (uint)AlertPanel.BTN_OK)
        {
            AdsManager.GetInstance().IsReady((value) =>
            {
                if (value)
                {
                    // GardenChestManager measures its 1200-second wait from this timestamp.
                    SaveManager.mySaveData.SaveAdsPlayTime();
                    GetComponent<Animator>().Play("Save", 2, 0);
                    AdsManager.GetInstance().ShowAd(OnAdsCallback);
                }
                else
                {
                    AlertPanel.Show(Language.GetStr("IAP", "LoadAd"), AlertPanel.BTN_OK);
                }
            });
        }
    }
    private void OnAdsCallback(bool value)
    {
        if (value)
        {
            LotteryPanel.Create();
        }
    }
}
