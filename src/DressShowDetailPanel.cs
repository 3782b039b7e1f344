/*
 * Shows the details of one saved outfit: a live avatar built from avatarData, a scrolling list of
 * its clothing items (eyes and mouth parts left out), five rating values taken from detailData,
 * and the player's current gold and diamond totals. Show resets every edit, rate, delete and buy
 * control to hidden or read-only, subscribes the button, input and currency handlers, then loads
 * the list; OnPanelClosed removes the avatar and the same handlers. Several methods are virtual
 * and Create is generic, so derived panel types can switch features back on and supply their own
 * behaviour. Callers must set detailData and avatarData before Show.
 */
using System;
using System.Collections.Generic;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class DressShowDetailPanel : PopUpPanel
{
    public Button returnBtn;
    public Text recommendTxt;
    public Text goldTxt;
    public Text diamondTxt;
    public Transform avatarAnchor;
    public Button editAvatarBtn;
    public Button deleteBtn;
    public Button resetTextBtn;
    public Button saveBtn;
    public Button praiseBtn;
    public Text praiseTxt;
    public Button commentBtn;
    public Button shareBtn;
    public InputField titleInputField;
    public Text titleInputHolder;
    public Button titleEditBtn;
    public InputField contentInputField;
    public Text contentInputHolder;
    public Button contentEditBtn;
    public Slider cuteSlider;
    public Text cuteTitleTxt;
    public Text cuteValueTxt;
    public Transform cuteBackground;
    public Slider graceSlider;
    public Text graceTitleTxt;
    public Text graceValueTxt;
    public Transform graceBackground;
    public Slider vividSlider;
    public Text vividTitleTxt;
    public Text vividValueTxt;
    public Transform vividBackground;
    public Slider simpleSlider;
    public Text simpleTitleTxt;
    public Text simpleValueTxt;
    public Transform simpleBackground;
    public Slider glorySlider;
    public Text gloryTitleTxt;
    public Text gloryValueTxt;
    public Transform gloryBackground;
    public Transform rateBox;
    public Text rateTxt;
    public Button submitBtn;
    public Button resetRateBtn;
    public Button rateBtn;
    public Text dressTitleTxt;
    public ListView listView;
    public Text goldCostTxt;
    public Text diamondCostTxt;
    public Button buyBtn;
    public Text buyTxt;
    /// <summary>
    /// Rating source for SetRateValue and the payload passed to the comment panel. Show falls back
    /// to the player's own nickname when it is null, but SetRateValue reads it directly.
    /// </summary>
    public DressShowDetailData detailData;
    public AvatarData avatarData;
    /// <summary>
    /// Filtered clothing list built in Show; GetItemCount and ItemRendererForPosition both read it,
    /// so the list view must not reload before Show fills it.
    /// </summary>
    public List<DressData> dressDatas;
    public DBAvatar dbAvatar;
    /// <summary>
    /// Last committed title. OnClickResetText restores it and OnClickSave overwrites it; Show
    /// clears it to empty.
    /// </summary>
    public string originTitle;
    public string originContent;
    /// <summary>
    /// Live copies of the input field text, kept up to date by OnTitleChanged and OnContentChanged.
    /// </summary>
    public string currentTitle;
    public string currentContent;
    /// <summary>
    /// Filled by RefreshTotalCost or RefreshTotalValue, whichever ran last.
    /// </summary>
    public Price goldPrice;
    public Price diamondPrice;

    /// <summary>
    /// Looks up every control by its name under this panel. Awake runs before Show, so all of these
    /// fields are bound before Show reads them.
    /// </summary>
    public void Awake()
    {
        this.returnBtn = DynamicObjFinder.Find<Button>(this, "$ReturnBtn");
        this.recommendTxt = DynamicObjFinder.Find<Text>(this, "$RecommendTxt");
        this.goldTxt = DynamicObjFinder.Find<Text>(this, "$GoldTxt");
        this.diamondTxt = DynamicObjFinder.Find<Text>(this, "$DiamondTxt");
        this.avatarAnchor = DynamicObjFinder.Find(this, "$AvatarAnchor");
        this.editAvatarBtn = DynamicObjFinder.Find<Button>(this, "$EditAvatarBtn");
        this.deleteBtn = DynamicObjFinder.Find<Button>(this, "$DeleteBtn");
        this.resetTextBtn = DynamicObjFinder.Find<Button>(this, "$ResetTextBtn");
        this.saveBtn = DynamicObjFinder.Find<Button>(this, "$SaveBtn");
        this.praiseBtn = DynamicObjFinder.Find<Button>(this, "$PraiseBtn");
        this.praiseTxt = DynamicObjFinder.Find<Text>(this, "$PraiseTxt");
        this.commentBtn = DynamicObjFinder.Find<Button>(this, "$CommentBtn");
        this.shareBtn = DynamicObjFinder.Find<Button>(this, "$ShareBtn");
        this.titleInputField = DynamicObjFinder.Find<InputField>(this, "$TitleInputField");
        this.titleInputHolder = DynamicObjFinder.Find<Text>(this, "$TitleInputHolder");
        this.titleEditBtn = DynamicObjFinder.Find<Button>(this, "$TitleEditBtn");
        this.contentInputField = DynamicObjFinder.Find<InputField>(this, "$ContentInputField");
        this.contentInputHolder = DynamicObjFinder.Find<Text>(this, "$ContentInputHolder");
        this.contentEditBtn = DynamicObjFinder.Find<Button>(this, "$ContentEditBtn");
        this.cuteSlider = DynamicObjFinder.Find<Slider>(this, "$CuteSlider");
        this.cuteTitleTxt = DynamicObjFinder.Find<Text>(this, "$CuteTitleTxt");
        this.cuteValueTxt = DynamicObjFinder.Find<Text>(this, "$CuteValueTxt");
        this.cuteBackground = DynamicObjFinder.Find(this, "$CuteBackground");
        this.graceSlider = DynamicObjFinder.Find<Slider>(this, "$GraceSlider");
        this.graceTitleTxt = DynamicObjFinder.Find<Text>(this, "$GraceTitleTxt");
        this.graceValueTxt = DynamicObjFinder.Find<Text>(this, "$GraceValueTxt");
        this.graceBackground = DynamicObjFinder.Find(this, "$GraceBackground");
        this.vividSlider = DynamicObjFinder.Find<Slider>(this, "$VividSlider");
        this.vividTitleTxt = DynamicObjFinder.Find<Text>(this, "$VividTitleTxt");
        this.vividValueTxt = DynamicObjFinder.Find<Text>(this, "$VividValueTxt");
        this.vividBackground = DynamicObjFinder.Find(this, "$VividBackground");
        this.simpleSlider = DynamicObjFinder.Find<Slider>(this, "$SimpleSlider");
        this.simpleTitleTxt = DynamicObjFinder.Find<Text>(this, "$SimpleTitleTxt");
        this.simpleValueTxt = DynamicObjFinder.Find<Text>(this, "$SimpleValueTxt");
        this.simpleBackground = DynamicObjFinder.Find(this, "$SimpleBackground");
        this.glorySlider = DynamicObjFinder.Find<Slider>(this, "$GlorySlider");
        this.gloryTitleTxt = DynamicObjFinder.Find<Text>(this, "$GloryTitleTxt");
        this.gloryValueTxt = DynamicObjFinder.Find<Text>(this, "$GloryValueTxt");
        this.gloryBackground = DynamicObjFinder.Find(this, "$GloryBackground");
        this.rateBox = DynamicObjFinder.Find<Transform>(this, "$RateBox");
        this.rateTxt = DynamicObjFinder.Find<Text>(this, "$RateTxt");
        this.submitBtn = DynamicObjFinder.Find<Button>(this, "$SubmitBtn");
        this.resetRateBtn = DynamicObjFinder.Find<Button>(this, "$ResetRateBtn");
        this.rateBtn = DynamicObjFinder.Find<Button>(this, "$RateBtn");
        this.dressTitleTxt = DynamicObjFinder.Find<Text>(this, "$DressTitleTxt");
        this.listView = DynamicObjFinder.Find<ListView>(this, "$ListView");
        this.goldCostTxt = DynamicObjFinder.Find<Text>(this, "$GoldCostTxt");
        this.diamondCostTxt = DynamicObjFinder.Find<Text>(this, "$DiamondCostTxt");
        this.buyBtn = DynamicObjFinder.Find<Button>(this, "$BuyBtn");
        this.buyTxt = DynamicObjFinder.Find<Text>(this, "$BuyTxt");
    }

    /// <summary>
    /// Builds the data first, then resets the UI, then hooks up events, and reloads the list last.
    /// The list view's count delegate reads dressDatas, so reloading earlier would read a null
    /// list.
    /// </summary>
    public override void Show()
    {
        base.Show();
        this.dressDatas = this.GetDressDatas(this.avatarData);
        // The avatar is parented to avatarAnchor and kept in dbAvatar so OnPanelClosed can remove
        // it.
        this.dbAvatar = DBAvatarUtil.Create(this.avatarData, true, this.avatarAnchor);
        this.dbAvatar.state = DBAvatar.State.Idle;
        this.dbAvatar.autoJump = true;
        // Only the original values are cleared here. The current values are reset when clearing
        // the input fields below raises onValueChanged after those handlers are attached on a
        // later Show.
        this.originTitle = string.Empty;
        this.originContent = string.Empty;
        // Everything optional starts hidden, so the base panel is view-only. A derived Show can
        // call base.Show and then reactivate the controls it needs.
        this.editAvatarBtn.gameObject.SetActive(false);
        this.deleteBtn.gameObject.SetActive(false);
        this.resetTextBtn.gameObject.SetActive(false);
        this.saveBtn.gameObject.SetActive(false);
        this.praiseBtn.gameObject.SetActive(false);
        this.commentBtn.gameObject.SetActive(false);
        this.shareBtn.gameObject.SetActive(false);
        this.submitBtn.gameObject.SetActive(false);
        this.resetRateBtn.gameObject.SetActive(false);
        this.rateBtn.gameObject.SetActive(false);
        this.rateBox.gameObject.SetActive(false);
        this.titleEditBtn.gameObject.SetActive(false);
        this.contentEditBtn.gameObject.SetActive(false);
        this.buyBtn.gameObject.SetActive(false);
        this.cuteBackground.gameObject.SetActive(false);
        this.graceBackground.gameObject.SetActive(false);
        this.vividBackground.gameObject.SetActive(false);
        this.simpleBackground.gameObject.SetActive(false);
        this.gloryBackground.gameObject.SetActive(false);
        this.cuteSlider.interactable = false;
        this.graceSlider.interactable = false;
        this.vividSlider.interactable = false;
        this.simpleSlider.interactable = false;
        this.glorySlider.interactable = false;
        // All five sliders start at the same value of 3 whatever detailData holds. The actual
        // rates appear only as text, through SetRateValue.
        this.cuteSlider.value = 3f;
        this.graceSlider.value = 3f;
        this.vividSlider.value = 3f;
        this.simpleSlider.value = 3f;
        this.glorySlider.value = 3f;
        this.titleInputField.interactable = false;
        this.contentInputField.interactable = false;
        this.titleInputField.text = string.Empty;
        this.contentInputField.text = string.Empty;
        // Puts the outfit owner's nickname into the localized title by replacing
        // Language.replaceLabel. A null detailData shows the player's own nickname instead.
        this.recommendTxt.text = Language.GetStr("UI", "Pg_RecommendTitle").Replace(Language.replaceLabel, this.detailData == null ? Session.myUserData.nick : this.detailData.playerNickname);
        this.titleInputHolder.text = Language.GetStr("UI", "Pi_TitleTip");
        this.contentInputHolder.text = Language.GetStr("UI", "Pi_ContentTip");
        this.cuteTitleTxt.text = Language.GetStr("UI", "Pg_Cute");
        this.graceTitleTxt.text = Language.GetStr("UI", "Pg_Grace");
        this.vividTitleTxt.text = Language.GetStr("UI", "Pg_Vivid");
        this.simpleTitleTxt.text = Language.GetStr("UI", "Pg_Simple");
        this.gloryTitleTxt.text = Language.GetStr("UI", "Pg_Glory");
        this.buyTxt.text = Language.GetStr("UI", "Pg_BuyAll");
        this.SetRateValue();
        // Listeners are added on every Show and removed in OnPanelClosed. A second Show without a
        // close in between would add each handler twice, and it would then run twice per event.
        this.returnBtn.onClick.AddListener(OnClickReturn);
        this.resetTextBtn.onClick.AddListener(OnClickResetText);
        this.saveBtn.onClick.AddListener(OnClickSave);
        this.commentBtn.onClick.AddListener(OnClickComment);
        this.shareBtn.onClick.AddListener(OnClickShare);
        this.titleInputField.onValueChanged.AddListener(OnTitleChanged);
        this.contentInputField.onValueChanged.AddListener(OnContentChanged);
        // These subscribe to session-wide events, so the panel must unsubscribe when closed to
        // stop updates to destroyed labels.
        Session.myUserData.CoinChanged.AddListener(OnGoldChanged);
        Session.myUserData.DiamondChanged.AddListener(OnDiamondChanged);
        this.listView.getItemCountDelegate = this.GetItemCount;
        this.listView.itemRendererForPositionDelegate = this.ItemRendererForPosition;
        // Pushes the current balances once, because the change events fire only on later changes.
        this.OnGoldChanged(Session.myUserData.coin);
        this.OnDiamondChanged(Session.myUserData.diamond);
        this.listView.Reload();
    }

    /// <summary>
    /// Undoes what Show set up: it removes the avatar and detaches the same nine handlers that Show
    /// attached.
    /// </summary>
    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        this.dbAvatar.Remove();
        this.returnBtn.onClick.RemoveListener(OnClickReturn);
        this.resetTextBtn.onClick.RemoveListener(OnClickResetText);
        this.saveBtn.onClick.RemoveListener(OnClickSave);
        this.commentBtn.onClick.RemoveListener(OnClickComment);
        this.shareBtn.onClick.RemoveListener(OnClickShare);
        this.titleInputField.onValueChanged.RemoveListener(OnTitleChanged);
        this.contentInputField.onValueChanged.RemoveListener(OnContentChanged);
        Session.myUserData.CoinChanged.RemoveListener(OnGoldChanged);
        Session.myUserData.DiamondChanged.RemoveListener(OnDiamondChanged);
    }

    /// <summary>
    /// Writes each of the five rates as text. A rate of exactly 0 shows "--" as unrated, and any
    /// other value is formatted with one decimal, so 3.46 displays as "3.5".
    /// </summary>
    public virtual void SetRateValue()
    {
        if (this.detailData.cuteRate == 0f)
        {
            this.cuteValueTxt.text = "--";
        }
        else
        {
            this.cuteValueTxt.text = this.detailData.cuteRate.ToString("0.0");
        }

        if (this.detailData.graceRate == 0f)
        {
            this.graceValueTxt.text = "--";
        }
        else
        {
            this.graceValueTxt.text = this.detailData.graceRate.ToString("0.0");
        }

        if (this.detailData.vividRate == 0f)
        {
            this.vividValueTxt.text = "--";
        }
        else
        {
            this.vividValueTxt.text = this.detailData.vividRate.ToString("0.0");
        }

        if (this.detailData.simpleRate == 0f)
        {
            this.simpleValueTxt.text = "--";
        }
        else
        {
            this.simpleValueTxt.text = this.detailData.simpleRate.ToString("0.0");
        }

        if (this.detailData.gloryRate == 0f)
        {
            this.gloryValueTxt.text = "--";
        }
        else
        {
            this.gloryValueTxt.text = this.detailData.gloryRate.ToString("0.0");
        }
    }

    /// <summary>
    /// After the base recycling, Destroy(this) removes this component, not its GameObject.
    /// </summary>
    public override void Recycle()
    {
        base.Recycle();
        Destroy(this);
    }

    /// <summary>
    /// Loads the DressShowDetailPanel prefab under the canvas's middle layer and returns it as T,
    /// so a derived panel type can reuse the same prefab.
    /// </summary>
    public static T Create<T>() where T : DressShowDetailPanel 
    {
        return ResourceManager.Instantiate<T>("Prefab/UI/DressShow", "DressShowDetailPanel", MainCanvas.GetMiddle());
    }

    /// <summary>
    /// Count of the filtered list, not of every item on the avatar.
    /// </summary>
    public int GetItemCount()
    {
        return dressDatas.Count;
    }

    /// <summary>
    /// The `as` cast yields null if the renderer is not a DressShowDressItem, and then setting data
    /// throws. The position indexes dressDatas directly, so it must be below GetItemCount.
    /// </summary>
    public virtual ItemRenderer ItemRendererForPosition(int position)
    {
        DressShowDressItem dressItem = this.listView.CreateItemRenderer(string.Empty) as DressShowDressItem;
        dressItem.data = this.dressDatas[position];
        return dressItem;
    }

    /// <summary>
    /// Does nothing in this type; derived panels supply the return behaviour.
    /// </summary>
    public virtual void OnClickReturn()
    {
    }

    /// <summary>
    /// Setting the text raises onValueChanged, so currentTitle and currentContent are also reset to
    /// the original values.
    /// </summary>
    public void OnClickResetText()
    {
        this.titleInputField.text = this.originTitle;
        this.contentInputField.text = this.originContent;
        SoundManager.PlayEffect("BtnClip", 1f);
    }

    /// <summary>
    /// Commits the edited text as the new original only in memory. Nothing here sends it anywhere.
    /// </summary>
    public virtual void OnClickSave()
    {
        this.originTitle = this.currentTitle;
        this.originContent = this.currentContent;
        SoundManager.PlayEffect("BtnClip", 1f);
    }

    public void OnClickComment()
    {
        // Opens a fresh comment panel for the same detailData shown here.
        DressShowCommentPanel.Create().Show(this.detailData);
        SoundManager.PlayEffect("BtnClip", 1f);
    }

    public void OnClickShare()
    {
        // Only plays the button sound in this type.
        SoundManager.PlayEffect("BtnClip", 1f);
    }

    public void OnTitleChanged(string value)
    {
        // Tracks every keystroke, so currentTitle always matches the field while the listener is
        // attached.
        this.currentTitle = value;
    }

    public void OnContentChanged(string value)
    {
        this.currentContent = value;
    }

    public void OnGoldChanged(double value)
    {
        // Gold label follows the session coin value whenever CoinChanged fires.
        this.goldTxt.text = UnitUtil.RoundToString(value, 1);
    }

    public void OnDiamondChanged(double value)
    {
        this.diamondTxt.text = UnitUtil.RoundToString(value, 1);
    }

    /// <summary>
    /// Shows the amount still to pay, counting only items the player does not own.
    /// </summary>
    public void RefreshTotalCost()
    {
        this.GetTotalCost(this.avatarData, out this.goldPrice, out this.diamondPrice);
        this.goldCostTxt.text = UnitUtil.RoundToString(this.goldPrice.value, 1);
        this.diamondCostTxt.text = UnitUtil.RoundToString(this.diamondPrice.value, 1);
    }

    /// <summary>
    /// Shows the full outfit value, owned items included. It writes the same fields and labels as
    /// RefreshTotalCost.
    /// </summary>
    public void RefreshTotalValue()
    {
        this.GetTotalValue(this.avatarData, out this.goldPrice, out this.diamondPrice);
        this.goldCostTxt.text = UnitUtil.RoundToString(this.goldPrice.value, 1);
        this.diamondCostTxt.text = UnitUtil.RoundToString(this.diamondPrice.value, 1);
    }

    /// <summary>
    /// Starts both totals at zero and adds each unowned item's price to the matching currency.
    /// Prices of any other type are skipped. For example, unowned coin items of 100 and 50 plus a
    /// diamond item of 20 give gold 150 and diamond 20; an empty list gives 0 and 0.
    /// </summary>
    public void GetTotalCost(AvatarData avatarData, out Price goldPrice, out Price diamondPrice)
    {
        goldPrice = new Price(Price.PriceType.Coin, 0d);
        diamondPrice = new Price(Price.PriceType.Diamond, 0d);
        List<DressData> dressDatas = this.GetUnpossessedDressDatas(avatarData);
        foreach (DressData dressData in dressDatas)
        {
            if (dressData.price.priceType == Price.PriceType.Coin)
            {
                goldPrice.value += dressData.price.value;
            }
            else if (dressData.price.priceType == Price.PriceType.Diamond)
            {
                diamondPrice.value += dressData.price.value;
            }
        }
    }

    /// <summary>
    /// Same summing as GetTotalCost but over every listed item, owned or not, so the result is the
    /// full value of the outfit rather than what is still to pay.
    /// </summary>
    public void GetTotalValue(AvatarData avatarData, out Price goldPrice, out Price diamondPrice)
    {
        goldPrice = new Price(Price.PriceType.Coin, 0d);
        diamondPrice = new Price(Price.PriceType.Diamond, 0d);
        // Goes through GetDressDatas, so eyes and mouth parts are left out of the full value too.
        List<DressData> dressDatas = this.GetDressDatas(avatarData);
        foreach (DressData dressData in dressDatas)
        {
            if (dressData.price.priceType == Price.PriceType.Coin)
            {
                goldPrice.value += dressData.price.value;
            }
            else if (dressData.price.priceType == Price.PriceType.Diamond)
            {
                diamondPrice.value += dressData.price.value;
            }
        }
    }

    /// <summary>
    /// Drops eyes and mouth entries from the avatar's item list. The decrement after RemoveAt makes
    /// the loop recheck the same index, which now holds the next item. For example, with [Eyes,
    /// Mouth, Hat], Eyes is removed at 0, then Mouth, which shifted to 0, is removed, and Hat
    /// stays.
    /// </summary>
    public List<DressData> GetDressDatas(AvatarData avatarData)
    {
        List<DressData> dressDatas = avatarData.GetDressDatas();
        for (int i = 0; i < dressDatas.Count; i++)
        {
            if (dressDatas[i].bodyPart == DressData.BodyPart.Eyes)
            {
                // The loop edits the list that avatarData.GetDressDatas returned.
                dressDatas.RemoveAt(i--);
            }
            else if (dressDatas[i].bodyPart == DressData.BodyPart.Mouth)
            {
                dressDatas.RemoveAt(i--);
            }
        }

        return dressDatas;
    }

    /// <summary>
    /// Same eyes and mouth filter as GetDressDatas, applied to the items the player does not yet
    /// own; GetTotalCost uses this list.
    /// </summary>
    public List<DressData> GetUnpossessedDressDatas(AvatarData avatarData)
    {
        List<DressData> dressDatas = avatarData.GetUnpossessedDressDatas();
        for (int i = 0; i < dressDatas.Count; i++)
        {
            if (dressDatas[i].bodyPart == DressData.BodyPart.Eyes)
            {
                dressDatas.RemoveAt(i--);
            }
            else if (dressDatas[i].bodyPart == DressData.BodyPart.Mouth)
            {
                dressDatas.RemoveAt(i--);
            }
        }

        return dressDatas;
    }
}
