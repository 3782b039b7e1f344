/*
 * Confirmation popup for one ControlData. It shows the current and next descriptions and an action
 * button labelled and priced by the item's status. OnClick charges that price through CheckAndPay,
 * unless noCheckPay is set, then calls the matching ControlManager action. It then redraws with
 * SetData, so the panel shows the item's new status. Cash purchases in Buy status go through SDK
 * payment, using IAPData looked up by the item's saveId.
 */
using System;
using ValsaNor;
using static ValsaNor.CallBackUtil;
using UnityEngine;
using UnityEngine.UI;

public class UnlockAlertPanel : PopUpPanel {

    public Text currentContentText;
    public Text nextContentText;
    public Image contentIcon;

    public Button closeBtn;
    public Button unlockBtn;

    public Text unlockLeftTxt;
    public Text unlockRightTxt;
    public Image unlockIcon;
    public Text cashTxt;

    /// <summary>
    /// When true, OnClick skips CheckAndPay; Create sets it to false.
    /// </summary>
    public bool noCheckPay;

    /// <summary>
    /// Set in Show to the panel most recently shown.
    /// </summary>
    public static UnlockAlertPanel instance;

    ControlData data;

    void Awake() {
        closeBtn.onClick.AddListener(Close);
        unlockBtn.onClick.AddListener(OnClick);
    }

    public override void Show() {
        base.Show();

        instance = this;
    }

    void OnDestroy() {
        closeBtn.onClick.RemoveAllListeners();
        unlockBtn.onClick.RemoveAllListeners();
    }

    void SetData(ControlData data) {
        this.data = data;
        // Null data is stored but leaves every field as it was.
        if (data == null) {
            return;
        }
        titleTxt.text = data.GetLevel() > 0 ? data.name + data.GetLevel() : data.name;
        SpriteCache.GetSprite("Sprite/Icon/" + data.GetIcon(), data.GetIcon(), (Sprite sprite) => {
            contentIcon.sprite = sprite;
        });

        switch (data.GetStatus()) {
            case ControlSaveData.Status.Lock:
                currentContentText.text = string.Empty;
                nextContentText.text = data.description;
                // The brackets wrap the price around the icon between the two texts, as in label
                // "(" icon "12)".
                unlockLeftTxt.text = Language.GetStr("UI", "Fe_BtnLab0") + "(";
                unlockRightTxt.text = UnitUtil.RoundToString(data.GetLockPrice().value, 1) + ")";
                unlockIcon.sprite = PriceUtil.GetSprite(data.GetLockPrice().priceType);
                break;
            case ControlSaveData.Status.UnLock:
                currentContentText.text = string.Empty;
                nextContentText.text = data.description;
                unlockLeftTxt.text = Language.GetStr("UI", "Fe_BtnLab1") + "(";
                unlockRightTxt.text = UnitUtil.RoundToString(data.GetUnlockPrice().value, 1) + ")";
                unlockIcon.sprite = PriceUtil.GetSprite(data.GetUnlockPrice().priceType);
                break;
            case ControlSaveData.Status.Upgrade:
                currentContentText.text = data.description;
                nextContentText.text = data.descriptionNextLevel;
                unlockLeftTxt.text = Language.GetStr("UI", "Fe_BtnLab2") + "(";
                unlockRightTxt.text = UnitUtil.RoundToString(data.GetUpgradePrice().value, 1) + ")";
                unlockIcon.sprite = PriceUtil.GetSprite(data.GetUpgradePrice().priceType);
                break;
            case ControlSaveData.Status.Buy:
                currentContentText.text = string.Empty;
                nextContentText.text = data.description;
                unlockLeftTxt.text = Language.GetStr("UI", "Fe_BtnLab3") + "(";
                unlockRightTxt.text = UnitUtil.RoundToString(data.BuyPrice().value, 1) + ")";
                unlockIcon.sprite = PriceUtil.GetSprite(data.BuyPrice().priceType);
                break;
        }

        // A price type with no sprite hides the icon and shows cashTxt instead.
        unlockIcon.gameObject.SetActive(unlockIcon.sprite != null);
        cashTxt.gameObject.SetActive(unlockIcon.sprite == null);

    }

    public void OnClick() {

        switch (data.GetStatus()) {
            case ControlSaveData.Status.Lock:
                // The action runs only when noCheckPay is set or CheckAndPay returns true;
                // otherwise only the BubbleClip sound plays.
                if (noCheckPay || Session.myUserData.CheckAndPay(data.GetLockPrice(), () => { Close(); })) {
                    ControlManager.EarlyUnlock(data);
                    SoundManager.PlayEffect("SkillClip");
                } else {

                    SoundManager.PlayEffect("BubbleClip");
                }

                break;
            case ControlSaveData.Status.UnLock:
                if (noCheckPay || Session.myUserData.CheckAndPay(data.GetUnlockPrice(), () => { Close(); })) {
                    ControlManager.Unlock(data);
                    SoundManager.PlayEffect("SkillClip");
                } else {

                    SoundManager.PlayEffect("BubbleClip");
                }

                break;
            case ControlSaveData.Status.Buy:
                if (noCheckPay || Session.myUserData.CheckAndPay(data.BuyPrice(), () => { Close(); })) {
                    // Cash items take a real payment through the SDK. A missing IAP entry shows
                    // PurchaseFail and returns, which skips the SetData below.
                    if (data.BuyPrice().priceType == Price.PriceType.Cash) {
                        IAPData iapData = ConfigHelper.GetManager<IAPManager>().GetDataBySkillId(data.saveId);
                        if(iapData == null) {
                            AlertPanel.Show(Language.GetStr("IAP", "PurchaseFail"), 1, null);
                            return;
                        }
                        SDKUtil.GetInstance().Pay(iapData.itemId, iapData.itemId, data.name, data.description, iapData.price, (string value) => {
                            // The result is split on '|'. A first field of "success" calls
                            // CheckPay(true) and closes, and "failed" shows an alert; any other
                            // value does nothing.
                            string[] arr = StringUtil.Split(value, '|');
                            if (arr.Length > 0 && arr[0].Equals("success")) {
                                SyncManager.GetInstance().CheckPay(true);
                                Close();
                            } else if (arr.Length > 0 && arr[0].Equals("failed")) {
                                AlertPanel.Show(Language.GetStr("IAP", "PurchaseFail"), 1, null);
                            }
                        });
                    } else {
                        // Non-cash prices buy directly and close the panel.
                        ControlManager.Buy(data);
                        SoundManager.PlayEffect("SkillClip");
                        Close();
                    }
                } else {
                    SoundManager.PlayEffect("BubbleClip");
                }
                break;
            case ControlSaveData.Status.Upgrade:
                if (noCheckPay || Session.myUserData.CheckAndPay(data.GetUpgradePrice(), () => { Close(); })) {
                    ControlManager.Upgrade(data);
                    SoundManager.PlayEffect("SkillClip");
                } else {
                    SoundManager.PlayEffect("BubbleClip");
                }
                break;
        }

        // Redraws with the same object, whose status the manager call may have changed.
        SetData(data);

    }

    public static UnlockAlertPanel Create(ControlData data) {

        UnlockAlertPanel controlAlertPanel = PopUpManager.AddPopUp<UnlockAlertPanel>("Prefab/UI/Control/UnlockAlertPanel");
        // Reset so every panel made here charges the price.
        controlAlertPanel.noCheckPay = false;
        controlAlertPanel.SetData(data);

        return controlAlertPanel;
    }

}
