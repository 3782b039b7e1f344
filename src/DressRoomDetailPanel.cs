/*
 * Purchase popup for one dress. Init fills the title, name, optional credit line and price, and
 * shows a preview DressItem. The buy button pays, unlocks the dress and reports it through onBuyed
 * before closing. Create builds the popup and sets Init, the callback and the parent panel in one
 * step.
 */
using System;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class DressRoomDetailPanel : PopUpPanel {
    public Text itemDescTxt;
    public Text creditTxt;
    public Button creditBtn;
    public Button closeBtn;
    public Button buyBtn;
    public Text buyTxt;
    public Image buyImg;
    public Transform itemAnchor;
    public Action<DressData> onBuyed;
    DressItem dressItem;
    DressData dressData;
    string creditId;
    PopUpPanel parentPanel;

    void Awake() {
        buyBtn.onClick.AddListener(OnBuyClick);
        closeBtn.onClick.AddListener(OnCloseClick);
        creditBtn.onClick.AddListener(OnCreditClick);
    }

    public void Init(DressData dressData) {
        this.dressData = dressData;
        titleTxt.text = Language.GetStr("UI", "Pa_Tit");
        itemDescTxt.text = DressUtil.GetName(dressData.id);
        if(!string.IsNullOrEmpty(dressData.extraDesc)) {
            string extraStr = Language.GetStr("DressRoom", dressData.extraDesc);
            // The text carries a tag matching ID[...], which is cut from the shown credit text
            // while its digits become creditId: "Made by X ID[42]" shows "Made by X " and stores
            // "42". With no tag the match is empty, nothing is removed and creditId is empty.
            var match = System.Text.RegularExpressions.Regex.Match(extraStr, @"ID\[.+\]");
            creditTxt.text = extraStr.Remove(match.Index, match.Length);
            match = System.Text.RegularExpressions.Regex.Match(match.Value, @"\d+");
            creditId = match.Value;
        }
        PriceUtil.Display(dressData.price, buyTxt, buyImg, buyBtn.targetGraphic.rectTransform);
        dressItem = DressItem.Create(itemAnchor);
        // The preview reuses the list cell but hides that cell's buy button; buying goes through
        // this panel's buyBtn.
        dressItem.buyBtn.gameObject.SetActive(false);
        dressItem.data = dressData;
    }

    void OnDestroy() {
        onBuyed = null;
        buyBtn.onClick.RemoveListener(OnBuyClick);
        closeBtn.onClick.RemoveListener(OnCloseClick);
    }

    void OnBuyClick() {
        // Only when CheckAndPay returns true is the dress unlocked, onBuyed told and the panel
        // closed. OnToRecharge is handed to CheckAndPay as its callback.
        if(Session.myUserData.CheckAndPay(dressData.price, OnToRecharge)) {
            ConfigHelper.GetManager<DressManager>().UnlockDress(dressData.id);

            if(onBuyed != null) {
                onBuyed(dressData);
            }
            SoundManager.PlayEffect("CurrentClip", 1);
            Close();
        }
    }

    void OnToRecharge() {
        // Closes this popup and also the panel it was opened from, if one was given.
        Close();
        if(parentPanel != null) {
            parentPanel.Close();
        }
    }

    void OnCreditClick() {
        // A confirm dialog; only YES leaves for the credited player's garden.
        AlertPanel.Show(Language.GetStr("DressRoom", "VisitWarning"), AlertPanel.BTN_CANCEL_OK, (evt) => {
            if(evt.detail == AlertPanel.YES) {
                VisitManager.Visit(StringUtil.ToLong(creditId));
                Close();
            }
        });
    }

    void OnCloseClick() {
        Close();
    }

    public static DressRoomDetailPanel Create(DressData dressData, Action<DressData> callBack, PopUpPanel parentPanel) {
        DressRoomDetailPanel dressRoomDetailPanel = PopUpManager.AddPopUp<DressRoomDetailPanel>("Prefab/UI/DressRoom/DressRoomDetailPanel", null);
        dressRoomDetailPanel.Init(dressData);
        dressRoomDetailPanel.onBuyed = callBack;
        dressRoomDetailPanel.parentPanel = parentPanel;
        return dressRoomDetailPanel;
    }
}
