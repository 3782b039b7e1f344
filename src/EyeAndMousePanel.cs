/*
 * Lets the player try other eyes and mouths and pay to keep them. Show takes the manager's current
 * avatar as the baseline (originAvatar), copies it into currentAvatar and builds the avatar view.
 * The eye and mouth tabs fill dressDatas and reload the list; selecting an item changes the view
 * and the working copy, then SetPrice recomputes the coin and diamond cost. Save shows both prices
 * in a confirm alert. On YES, CheckPay checks and pays them and, if that succeeds, makes the
 * try-on the baseline, applies it to the garden player, saves it and unlocks it.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
using System.Collections.Generic;

public class EyeAndMousePanel : PopUpPanel
{
    public Text costTxt;
    public Text coinTxt;
    public Text diamondTxt;
    public Image coinIcon;
    public Image diamondIcon;
    public Text closeTxt;
    public Button resetBtn;
    public Button saveBtn;
    public Button closeBtn;
    public Button eyeBtn;
    public Button mouseBtn;
    public Transform playerAnchor;
    public Transform itemContainer;
    public ListView listView;

    public AvatarData originAvatar;
    /// <summary>
    /// Working copy changed by SetClothes; SetPrice compares it with originAvatar.
    /// </summary>
    public AvatarData currentAvatar;
    public DBAvatar dbAvatar;
    /// <summary>
    /// Highlighted tab; null until Show opens the eye tab.
    /// </summary>
    public Button selectedBtn;

    public List<DressData> dressDatas;

    /// <summary>
    /// Prices from the last SetPrice call; OnClickSave and CheckPay read them, which is why Show
    /// calls SetPrice before any save can happen.
    /// </summary>
    Price coinPrice;
    Price diamondPrice;

    public override void Show()
    {
        base.Show();
        titleTxt.text = Language.GetStr("UI", "AL_Title");
        costTxt.text = Language.GetStr("UI", "AL_Cost");
        closeTxt.text = Language.GetStr("UI", "AL_Close");
        coinIcon.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", "Gold");
        diamondIcon.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", "BlueDiamond");

        originAvatar = ConfigHelper.GetManager<DressManager>().currentAvatar;
        currentAvatar = originAvatar.Copy();
        dbAvatar = DBAvatarUtil.Create(originAvatar, true, playerAnchor);
        dbAvatar.state = DBAvatar.State.Idle;
        dbAvatar.autoJump = true;

        resetBtn.onClick.AddListener(OnClickReset);
        saveBtn.onClick.AddListener(OnClickSave);
        closeBtn.onClick.AddListener(OnClickClose);

        eyeBtn.onClick.AddListener(OnClickEye);
        mouseBtn.onClick.AddListener(OnClickMouse);

        if (!listView.ContainsPrefab(""))
        {
            DressItem dressItem = DressItem.Create(listView.transform);
            listView.AddItemRendererPrefab(dressItem);
        }
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;

        // Opens the eye tab first, then sets the starting prices, which are zero while the working
        // copy matches the baseline.
        OnClickEye();
        SetPrice();
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        resetBtn.onClick.RemoveListener(OnClickReset);
        saveBtn.onClick.RemoveListener(OnClickSave);
        closeBtn.onClick.RemoveListener(OnClickClose);

        eyeBtn.onClick.RemoveListener(OnClickEye);
        mouseBtn.onClick.RemoveListener(OnClickMouse);
    }

    public static EyeAndMousePanel Create()
    {
        return ResourceManager.Instantiate<EyeAndMousePanel>("Prefab/UI/DressRoom", "EyeAndMousePanel", MainCanvas.GetMiddle());
    }

    /// <summary>
    /// 关于listview的方法
    /// </summary>
    public int GetItemCount()
    {
        return dressDatas.Count;
    }

    public ItemRenderer ItemRendererForPosition(int position)
    {
        DressItem item = listView.CreateItemRenderer("") as DressItem;
        item.data = dressDatas[position];
        // Rows here hide their buy button; payment goes through Save instead.
        item.buyBtn.gameObject.SetActive(false);
        return item;
    }

    /// <summary>
    /// 当item被选中时调用
    /// </summary>
    public void ItemSelected(ItemRenderer itemRenderer)
    {
        DressItem item = itemRenderer as DressItem;
        DressData dressData = item.data as DressData;
        SetClothes(dressData);
        // The price follows every selection, so it drops back to zero when the saved eyes and
        // mouth are chosen again.
        SetPrice();
    }

    void SetPrice()
    {
        // Eyes and mouth each add 1 to the multiplier when they differ from the baseline. One
        // change gives 1x the per-item price, both give 2x, and none gives zero; with a per-item
        // coin price P and both changed, coinPrice is 2P.
        int mouthCount = 0;
        int eyesCount = 0;
        if (!originAvatar.eyes.Equals(currentAvatar.eyes))
        {
            eyesCount = 1;
        }
        if (!originAvatar.mouth.Equals(currentAvatar.mouth))
        {
            mouthCount = 1;
        }
        coinPrice = new Price(Price.PriceType.Coin, ConfigHelper.GetManager<CostManager>().GetTryMakeupCoinPrice() * (mouthCount + eyesCount));
        coinTxt.text = UnitUtil.RoundToString(coinPrice.value, 1);

        diamondPrice = new Price(Price.PriceType.Diamond, ConfigHelper.GetManager<CostManager>().GetTryMakeupDiamondPrice() * (mouthCount + eyesCount));
        diamondTxt.text = UnitUtil.RoundToString(diamondPrice.value, 1);
    }

    public void OnClickEye()
    {
        dressDatas = ConfigHelper.GetManager<DressManager>().GetDressList(DressData.DressType.Eyes);
        listView.Reload();
        OnClickTab(eyeBtn);
    }

    public void OnClickMouse()
    {
        dressDatas = ConfigHelper.GetManager<DressManager>().GetDressList(DressData.DressType.Mouth);
        listView.Reload();
        OnClickTab(mouseBtn);
    }

    public void OnClickTab(Button button)
    {
        if (selectedBtn != null)
        {
            selectedBtn.GetComponent<Animator>().Play("Disable", 0, 0f);
        }
        selectedBtn = button;
        selectedBtn.GetComponent<Animator>().Play("Enable", 0, 0f);
        // Restores the eye-then-mouth order, then moves the chosen tab last so it is drawn on top.
        mouseBtn.transform.SetAsFirstSibling();
        eyeBtn.transform.SetAsFirstSibling();
        button.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Every slot goes back to the baseline, then the working copy is replaced and the price is
    /// recomputed; the price is zero after a reset because nothing differs.
    /// </summary>
    public void OnClickReset()
    {
        SetClothes(originAvatar.head);
        SetClothes(originAvatar.skirt);
        SetClothes(originAvatar.shoe);
        SetClothes(originAvatar.headwear);
        SetClothes(originAvatar.coat);
        SetClothes(originAvatar.wing);
        SetClothes(originAvatar.eyes);
        SetClothes(originAvatar.mouth);
        currentAvatar = originAvatar.Copy();
        SetPrice();
    }

    public void OnClickSave()
    {
        string alertStr = Language.GetStr("UI", "AL_Tip");
        // This alert only asks for confirmation; CheckPay runs only when it closes with YES.
        AlertPanel panel = AlertPanel.Show(alertStr, AlertPanel.BTN_CANCEL_OK, (evt) =>
        {
            if (evt.detail == AlertPanel.YES)
            {
                CheckPay();
            }
        });
        // Turns on the alert's two icon labels and icons and fills them with the coin and diamond
        // totals from the last SetPrice.
        panel.iconLabel1.gameObject.SetActive(true);
        panel.iconLabel2.gameObject.SetActive(true);
        panel.contentIcon1.gameObject.SetActive(true);
        panel.contentIcon2.gameObject.SetActive(true);
        panel.iconLabel1.text = UnitUtil.RoundToString(coinPrice.value, 1);
        panel.iconLabel2.text = UnitUtil.RoundToString(diamondPrice.value, 1);
        panel.contentIcon1.sprite = PriceUtil.GetSprite(coinPrice.priceType);
        panel.contentIcon2.sprite = PriceUtil.GetSprite(diamondPrice.priceType);
        panel.contentIcon1.SetSizeDelta(0.5f);
        panel.contentIcon2.SetSizeDelta(0.5f);
    }

    void CheckPay()
    {
        // Both Check calls come before either CheckAndPay, and && stops at the first false, so
        // CheckAndPay is reached only after both prices pass Check. Each call is given OnNoMoney.
        if (Session.myUserData.Check(coinPrice, OnNoMoney) && Session.myUserData.Check(diamondPrice, OnNoMoney) &&
        Session.myUserData.CheckAndPay(coinPrice, OnNoMoney) && Session.myUserData.CheckAndPay(diamondPrice, OnNoMoney))
        {
            // The new baseline is copied first, so the same object is applied to the garden
            // player, written to the save file and passed to UnlockDress.
            originAvatar = currentAvatar.Copy();
            Garden.instance.player.SetAvatar(originAvatar);
            SaveManager.mySaveData.SaveAvatarData(originAvatar);
            ConfigHelper.GetManager<DressManager>().UnlockDress(originAvatar);
        }
    }

    void OnNoMoney()
    {
        // A shortfall closes the whole panel.
        Close();
    }

    public void OnClickClose()
    {
        Close();
        SoundManager.PlayEffect("CloseClip");
    }

    /// <summary>
    /// 设置服装
    /// </summary>
    public void SetClothes(string armature)
    {
        // Looks the armature name up in DressManager and applies the result; OnClickReset uses
        // this overload with the baseline's slot names.
        SetClothes(ConfigHelper.GetManager<DressManager>().GetDataByArmature(armature));
    }

    public void SetClothes(DressData dressData)
    {
        // Updates the view and the working copy together; SetPrice reads the working copy.
        dbAvatar.SetClothes(dressData.bodyPart, dressData.armatureName);
        currentAvatar.ChangeClothesData(dressData);
    }
}
