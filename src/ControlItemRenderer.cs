/*
 * Renders one ControlData row in a list: an icon, a title, a description and an action button
 * whose label, price and enabled state follow the item's status. Assigning data redraws every
 * part. The renderer reassigns its own data when ControlManager reports a status change for the
 * same object. It also does so once per second of GameTime for skills with no upgrade price, so
 * their countdowns stay current. A click either plays an advert and then buys, for advert-priced
 * items in Buy status, or opens UnlockAlertPanel for the item.
 */
using ValsaNor;
using static ValsaNor.CallBackUtil;
using UnityEngine;
using UnityEngine.UI;

public class ControlItemRenderer : ItemRenderer {

    public Button button;
    public Text title;
    public Text leftDes;
    public Text rightDes;
    public GameObject cashLayout;
    public Text number;
    public Text cash;
    public Image leftIcon;
    /// <summary>
    /// Shows the sprite of a non-cash price type; the branches hide it whenever the cash text is
    /// shown instead.
    /// </summary>
    public Image rigthIcon;

    private string nextContentTxt;
    private string lockPrice;
    /// <summary>
    /// GameTime.time of the last forced redraw in HandleSkill; it starts at 0.
    /// </summary>
    private float lastCheckTime;

    void Awake() {
        // Subscribing here, before any data is set, lets a status change redraw the shown item;
        // OnDestroy removes both listeners added here.
        ControlManager.ControlDataStatusChanged.AddListener(ControlDataStatusChanged);
        button.onClick.AddListener(OnButtonClick);
    }

    void OnDestroy() {
        button.onClick.RemoveAllListeners();
        ControlManager.ControlDataStatusChanged.RemoveListener(ControlDataStatusChanged);
    }

    void ControlDataStatusChanged(ControlData changedData) {
        // This is a reference comparison, so only the renderer holding that exact object redraws.
        if (data == changedData) {
            // Assigning data to itself still runs the setter, which rebuilds every label from the
            // data's current status.
            data = data;
        }
    }

    public override object data {
        get {
            return base.data;
        }

        set {
            base.data = value;
            // A value that is not a ControlData, null included, is stored in base but leaves every
            // visible field as it was.
            ControlData controlData = value as ControlData;
            if (controlData != null) {
                // Each case sets the button label, the number, whether the icon or the cash text
                // is shown, and whether the button is interactable; a status with no case leaves
                // these as the previous data set them.
                switch (controlData.GetStatus()) {
                    case ControlSaveData.Status.Lock:
                        cashLayout.SetActive(true);
                        rightDes.text = Language.GetStr("UI", "Fe_BtnLab0");
                        number.text = controlData.GetUnlockLevel().ToString();
                        lockPrice = UnitUtil.RoundToString(controlData.GetLockPrice().value, 1);
                        rigthIcon.gameObject.SetActive(false);
                        cash.gameObject.SetActive(true);
                        cash.text = Language.GetStr("UI", "Fe_BtnLab4");
                        // The gray material marks items in Lock and UnLock status; Buy and Upgrade
                        // set the material to null to restore the normal look.
                        leftIcon.material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
                        button.interactable = true; 
                        // A lock price of type None cannot be paid, so the label switches to
                        // Fe_BtnLab1 and the button is disabled.
                        if (controlData.GetLockPrice().priceType == Price.PriceType.None) {
                            rightDes.text = Language.GetStr("UI", "Fe_BtnLab1");
                            button.interactable = false;
                        }
                        break;
                    case ControlSaveData.Status.UnLock:
                        cashLayout.SetActive(true);
                        rightDes.text = Language.GetStr("UI", "Fe_BtnLab1");
                        number.text = UnitUtil.RoundToString(controlData.GetUnlockPrice().value, 1);
                        rigthIcon.gameObject.SetActive(true);
                        rigthIcon.sprite = PriceUtil.GetSprite(controlData.GetUnlockPrice().priceType);
                        leftIcon.material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
                        cash.gameObject.SetActive(false);
                        nextContentTxt = controlData.descriptionNextLevel;
                        button.interactable = true;
                        break;
                    case ControlSaveData.Status.Buy:
                        cashLayout.SetActive(true);
                        leftIcon.material = null;
                        // For a skill with no upgrade price, the button shows the remaining time
                        // while the skill is active or cooling down, and is disabled. The break
                        // skips the price display. Duration is checked first: with a duration of
                        // 30 and a cooldown of 120, the duration is shown.
                        if (controlData is SkillData && controlData.GetUpgradePrice().priceType == Price.PriceType.None) {
                            SkillData skillData = controlData as SkillData;
                            if (skillData.GetSkillDuration() > 0) {
                                rightDes.text = Language.GetStr("UI", "Fe_BtnLab8");
                                rigthIcon.gameObject.SetActive(false);
                                cash.gameObject.SetActive(true);
                                cash.text = Language.GetStr("UI", "Fe_BtnLab7");
                                number.text = NumberUtil.GetTimeString(skillData.GetSkillDuration(), false);
                                button.interactable = false;
                                break;
                            }
                            if (skillData.GetCD() > 0) {
                                rightDes.text = Language.GetStr("UI", "Fe_BtnLab6");
                                rigthIcon.gameObject.SetActive(false);
                                cash.gameObject.SetActive(true);
                                cash.text = Language.GetStr("UI", "Fe_BtnLab7");
                                number.text = NumberUtil.GetTimeString(skillData.GetCD(), false);
                                button.interactable = false;
                                break;
                            }
                        }

                        if (controlData.BuyPrice().priceType == Price.PriceType.Cash) {
                            // A locked pack with a level above 0 hides the price area, shows
                            // Fe_BtnLab9 and cannot be clicked.
                            if (controlData is PackData && (controlData as PackData).GetLevel() > 0 && (controlData as PackData).locked) {
                                rightDes.text = Language.GetStr("UI", "Fe_BtnLab9");
                                cashLayout.SetActive(false);
                                button.interactable = false;
                            } else {
                                // GetLabel is used as a key in the UI table; an empty label falls
                                // back to the Fe_BtnLab3 key.
                                rightDes.text = controlData.GetLabel() != string.Empty ? Language.GetStr("UI", controlData.GetLabel()) : Language.GetStr("UI", "Fe_BtnLab3");
                                number.text = UnitUtil.RoundToString(controlData.BuyPrice().value, 1);
                                rigthIcon.gameObject.SetActive(false);
                                cash.gameObject.SetActive(true);
                                cash.text = Language.GetStr("Common", "Cash");
                                button.interactable = true;
                            }
                            
                        } else if (controlData.BuyPrice().priceType == Price.PriceType.Advertisement) {
                            cashLayout.SetActive(false);
                            rightDes.text = Language.GetStr("Common", "AD");
                            button.interactable = true;
                        } else {
                            // Every other price type, None included, shows that type's sprite and
                            // the rounded amount.
                            rigthIcon.gameObject.SetActive(true);
                            rigthIcon.sprite = PriceUtil.GetSprite(controlData.BuyPrice().priceType);
                            number.text = UnitUtil.RoundToString(controlData.BuyPrice().value, 1);
                            cash.gameObject.SetActive(false);
                            rightDes.text = Language.GetStr("UI", "Fe_BtnLab3");
                            button.interactable = true;
                        }
                        break;
                    case ControlSaveData.Status.Upgrade:
                        cashLayout.SetActive(true);
                        leftIcon.material = null;
                        nextContentTxt = controlData.descriptionNextLevel;
                        rightDes.text = Language.GetStr("UI", "Fe_BtnLab2");
                        rigthIcon.gameObject.SetActive(true);
                        rigthIcon.sprite = PriceUtil.GetSprite(controlData.GetUpgradePrice().priceType);
                        number.text = UnitUtil.RoundToString(controlData.GetUpgradePrice().value, 1);
                        cash.gameObject.SetActive(false);
                        button.interactable = true;
                        break;
                }

                // The icon is loaded by name from Sprite/Icon/, and the callback assigns leftIcon
                // when the sprite is available.
                SpriteCache.GetSprite("Sprite/Icon/" + controlData.GetIcon(), controlData.GetIcon(), (Sprite sprite) => {
                    leftIcon.sprite = sprite;
                });
                // A level above 0 is appended straight to the name: name "Rain" at level 3 gives
                // "Rain3". Level 0 shows the name alone.
                title.text = controlData.GetLevel() > 0 ? controlData.name + controlData.GetLevel() : controlData.name;
                leftDes.text = controlData.description;

            }

        }
    }

    public void OnButtonClick() {
        SoundManager.PlayEffect("BtnClip");
        ControlData controlData = data as ControlData;
        // Only an advert-priced item in Buy status takes this path. The advert must report ready
        // and then end with true before ControlManager.Buy runs; if it is not ready, a LoadAd
        // alert is shown. Every other click opens UnlockAlertPanel, which handles the payment.
        if (controlData.GetStatus() == ControlSaveData.Status.Buy && controlData.BuyPrice().priceType == Price.PriceType.Advertisement) {
            AdsManager.GetInstance().IsReady((bool hasAds) => {
                if (hasAds) {
                    AdsManager.GetInstance().ShowAd((bool value) => {
                        if (value) {
                            ControlManager.Buy(controlData);
                        }
                    });
                } else {
                    AlertPanel.Show(Language.GetStr("IAP", "LoadAd"), 1, null);
                }
            });

        } else {
            UnlockAlertPanel.Create(controlData);
        }
    }

    void FixedUpdate() {


        // Only skills with no upgrade price are polled, which matches the setter branch that shows
        // the duration or cooldown countdown.
        if (data is SkillData) {
            SkillData skillData = data as SkillData;
            if (skillData.GetUpgradePrice().priceType == Price.PriceType.None) {
                HandleSkill(skillData);
            }
        }
    }

    void HandleSkill(SkillData skillData) {
        // Limits redraws to one per second of GameTime: with lastCheckTime at 10.0, a call at 10.4
        // returns early and a call at 11.0 redraws.
        if (GameTime.time - lastCheckTime < 1) {
            return;
        }

        lastCheckTime = GameTime.time;
        // Reruns the setter, so the countdown text is read again from GetSkillDuration or GetCD.
        data = data;
    }

}
