/*
 * Lets the player try clothes on an avatar and then keep or drop them. Show takes the manager's
 * current avatar as a baseline (originAvatarData), copies it into a working copy
 * (currentAvatarData), builds the avatar view, and binds the buttons and list view. Each tab loads
 * one dress type into dressDatas and reloads the list; selecting a row calls SetClothes, which
 * changes both the view and the working copy. Save makes the working copy the baseline only when
 * every worn item is owned, and otherwise hands the unowned items to DressRoomBuyHelper. Return
 * resets to the baseline and writes it to the save file, asking first if unowned items are worn.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
using System.Collections.Generic;

public class DressRoomPanel : PopUpPanel
{
    /// <summary>
    /// Set to the panel on each Show, so it refers to the panel shown most recently.
    /// </summary>
    public static DressRoomPanel instance;
    /// <summary>
    /// Static hook fired from OnPanelShown when it is set; it is shared by every DressRoomPanel and
    /// is not cleared here.
    /// </summary>
    public static System.Action onPanelShown;
    public Button dressShowBtn;
    public Button resetBtn;
    public Button saveBtn;
    public Button returnBtn;
    public Button openSidePanelBtn;
    public Button closeSidePanelBtn;

    public Text coinTxt;
    public Text diamondTxt;

    public Button hairBtn;
    public Button topBtn;
    public Button skirtBtn;
    public Button shoeBtn;
    public Button headwearBtn;
    public Button wingBtn;

    public Text hairTxt;
    public Text topTxt;
    public Text skirtTxt;
    public Text shoeTxt;
    public Text headwearTxt;
    public Text wingTxt;

    public ListView listView;
    public Button shareBtn;
    public RectTransform shareRect;

    /// <summary>
    /// Avatar view built in Show from the baseline and removed in OnPanelClosed.
    /// </summary>
    public DBAvatar dbAvatar;

    /// <summary>
    /// Tab currently highlighted; null until the first tab is chosen, which Show does by opening
    /// the hair tab.
    /// </summary>
    public Button selectedTabBtn;
    /// <summary>
    /// Items of the active tab. GetItemCount and ItemRendererForPosition both read this list, so
    /// each tab handler replaces it before calling listView.Reload.
    /// </summary>
    public List<DressData> dressDatas;

    /// <summary>
    /// Baseline outfit: ResetClothes returns to it, and Return writes it to the save file.
    /// </summary>
    AvatarData originAvatarData;
    /// <summary>
    /// Working copy, edited by every SetClothes call and checked for unowned items by Save and
    /// Return.
    /// </summary>
    AvatarData currentAvatarData;

    public override void Show()
    {
        base.Show();
        instance = this;

        originAvatarData = ValsaNor.ConfigHelper.GetManager<DressManager>().currentAvatar;
        // The working copy is a separate Copy, so try-ons leave the baseline untouched until
        // SaveAvatarData.
        currentAvatarData = originAvatarData.Copy();
        dbAvatar = DBAvatarUtil.Create(originAvatarData, false, DressRoomBackground.instance.playerAnchor);
        dbAvatar.state = DBAvatar.State.Idle;
        dbAvatar.autoJump = true;

        // These two listeners keep the currency labels live and are removed in OnPanelClosed; the
        // direct calls below fill the labels with the current values straight away.
        Session.myUserData.CoinChanged.AddListener(OnCoinChange);
        Session.myUserData.DiamondChanged.AddListener(OnDiamondChange);

        OnCoinChange(Session.myUserData.coin);
        OnDiamondChange(Session.myUserData.diamond);

        returnBtn.onClick.AddListener(OnClickReturn);
        openSidePanelBtn.onClick.AddListener(OnClickOpenSidePanel);
        closeSidePanelBtn.onClick.AddListener(OnClickCloseSidePanel);
        
        // Only the hair tab plays the click sound inside its listener, because OnClickHairBtn has
        // no sound of its own and is also called silently at the end of Show.
        hairBtn.onClick.AddListener(delegate {
            OnClickHairBtn();
            SoundManager.PlayEffect("BtnClip");
        });
        topBtn.onClick.AddListener(OnClickTopBtn);
        skirtBtn.onClick.AddListener(OnClickSkirtBtn);
        shoeBtn.onClick.AddListener(OnClickShoeBtn);
        headwearBtn.onClick.AddListener(OnClickHeadwearBtn);
        wingBtn.onClick.AddListener(OnClickWingBtn);

        resetBtn.onClick.AddListener(OnClickReset);
        saveBtn.onClick.AddListener(OnClickSave);
        dressShowBtn.onClick.AddListener(OnClickDressShow);

        shareBtn.onClick.AddListener(OnShare);

        // The guard adds the DressItem prefab only when none is registered under the key that
        // ItemRendererForPosition later requests, so a repeated Show does not register it twice.
        if (!listView.ContainsPrefab(""))
        {
            DressItem dressItem = DressItem.Create(listView.transform);
            listView.AddItemRendererPrefab(dressItem);
        }
        // These delegates must be set before any Reload, since Reload asks them for the row count
        // and the rows.
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;

        // Opens the hair tab, so the list is filled and one tab is highlighted from the start.
        OnClickHairBtn();
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        // Removes the avatar view created in Show; the listener removals that follow mirror the
        // setup there.
        dbAvatar.Remove();
        Session.myUserData.CoinChanged.RemoveListener(OnCoinChange);
        Session.myUserData.DiamondChanged.RemoveListener(OnDiamondChange);

        returnBtn.onClick.RemoveListener(OnClickReturn);
        openSidePanelBtn.onClick.RemoveListener(OnClickOpenSidePanel);
        closeSidePanelBtn.onClick.RemoveListener(OnClickCloseSidePanel);
        // The hair tab's listener is an anonymous delegate, which cannot be removed by reference.
        hairBtn.onClick.RemoveAllListeners();
        topBtn.onClick.RemoveListener(OnClickTopBtn);
        skirtBtn.onClick.RemoveListener(OnClickSkirtBtn);
        shoeBtn.onClick.RemoveListener(OnClickShoeBtn);
        headwearBtn.onClick.RemoveListener(OnClickHeadwearBtn);
        wingBtn.onClick.RemoveListener(OnClickWingBtn);
        resetBtn.onClick.RemoveListener(OnClickReset);
        saveBtn.onClick.RemoveListener(OnClickSave);
        dressShowBtn.onClick.RemoveListener(OnClickDressShow);
        shareBtn.onClick.RemoveListener(OnShare);
    }

    public override void OnPanelShown()
    {
        base.OnPanelShown();
        if(onPanelShown != null)
        {
            onPanelShown();
        }
    }

    public static DressRoomPanel Create()
    {
        // Loads the DressRoomPanel prefab from Prefab/UI/DressRoom under the middle area of the
        // main canvas.
        return ResourceManager.Instantiate<DressRoomPanel>("Prefab/UI/DressRoom", "DressRoomPanel", MainCanvas.GetMiddle());
    }

    #region "ListView的操作"

    int GetItemCount()
    {
        return dressDatas.Count;
    }

    ItemRenderer ItemRendererForPosition(int position)
    {
        // Each row is a fresh DressItem bound to dressDatas[position], with its buy button routed
        // to OnClickBuyBtn.
        DressItem item = listView.CreateItemRenderer("") as DressItem;
        item.data = dressDatas[position];
        item.onClickBuyBtn = OnClickBuyBtn;
        return item;
    }

    void ItemSelected(ItemRenderer itemRenderer)
    {
        // Selecting an item wears it at once without checking ownership; unowned items are only
        // caught later by GetUnpossessedDressDatas in Save and Return.
        DressItem item = itemRenderer as DressItem;
        DressData dressData = item.data as DressData;
        SetClothes(dressData);
        SoundManager.PlayEffect("BtnClip");
    }
    /// <summary>
    /// 设置服装
    /// </summary>
    public void SetClothes(DressData dressData)
    {
        // View and data change together, so the avatar on screen and currentAvatarData stay in
        // step.
        dbAvatar.SetClothes(dressData.bodyPart, dressData.armatureName);
        currentAvatarData.ChangeClothesData(dressData);
    }
    void OnClickBuyBtn(DressData dressData)
    {
        // Opens the detail panel for the item and passes OnBought to be called back with the
        // bought item.
        DressRoomDetailPanel.Create(dressData, OnBought, this);
    }

    void OnBought(DressData data)
    {
        // Rebuilds the rows through ItemRendererForPosition, so each row gets its data again after
        // a purchase.
        listView.Reload();
    }
    #endregion 商店相关

    #region "按钮操作
    void OnClickReset()
    {
        ResetClothes();
        SoundManager.PlayEffect("BtnClip");
    }

    /// <summary>
    /// Puts every slot back to the saved outfit, with the hair slot taken from head. The working
    /// copy is replaced last, because each SetClothes call also edits currentAvatarData.
    /// </summary>
    void ResetClothes()
    {
        SetClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(originAvatarData.head));
        SetClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(originAvatarData.skirt));
        SetClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(originAvatarData.shoe));
        SetClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(originAvatarData.headwear));
        SetClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(originAvatarData.coat));
        SetClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(originAvatarData.wing));
        SetClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(originAvatarData.eyes));
        SetClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(originAvatarData.mouth));
        // Without this fresh copy, slots that SetClothes did not touch could still differ from the
        // saved outfit.
        currentAvatarData = originAvatarData.Copy();
    }

    void OnClickSave()
    {
        // This local list holds the unowned items in the working copy; it shadows the dressDatas
        // field, so the tab list is not touched.
        List<DressData> dressDatas = currentAvatarData.GetUnpossessedDressDatas();
        // With nothing unowned, the try-on becomes the baseline. Otherwise DressRoomBuyHelper gets
        // the unowned items and this panel, and the baseline is not changed here.
        if (dressDatas.Count == 0)
        {
            SaveAvatarData();
            SoundManager.PlayEffect("BtnClip");
        }
        else
        {
            new DressRoomBuyHelper(dressDatas, this);
            SoundManager.PlayEffect("BtnClip");
        }
    }

    void OnClickDressShow()
    {
        // Passes the baseline, not the try-on, so the show uses the last saved outfit.
        DressShowDetailCreatePanel.Create().Show(originAvatarData);
    }

    public void SaveAvatarData()
    {
        // This only moves the working copy into the in-panel baseline. Writing to the save file
        // happens on leaving, in OnClickReturn or its alert.
        originAvatarData = currentAvatarData.Copy();
    }

    void OnClickHairBtn()
    {
        // Each tab handler follows the same order: load the dress type, reload the list, then
        // highlight the tab.
        dressDatas = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDressList(DressData.DressType.Hair);
        listView.Reload();
        OnClickTabBtn(hairBtn);
    }

    void OnClickTopBtn()
    {
        dressDatas = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDressList(DressData.DressType.Coat);
        listView.Reload();
        OnClickTabBtn(topBtn);
        SoundManager.PlayEffect("BtnClip");
    }

    void OnClickSkirtBtn()
    {
        dressDatas = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDressList(DressData.DressType.Skirt);
        listView.Reload();
        OnClickTabBtn(skirtBtn);
        SoundManager.PlayEffect("BtnClip");
    }

    void OnClickShoeBtn()
    {
        dressDatas = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDressList(DressData.DressType.Shoes);
        listView.Reload();
        OnClickTabBtn(shoeBtn);
        SoundManager.PlayEffect("BtnClip");
    }

    void OnClickHeadwearBtn()
    {
        dressDatas = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDressList(DressData.DressType.Headwear);
        listView.Reload();
        OnClickTabBtn(headwearBtn);
        SoundManager.PlayEffect("BtnClip");
    }

    void OnClickWingBtn()
    {
        dressDatas = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDressList(DressData.DressType.Wings);
        listView.Reload();
        OnClickTabBtn(wingBtn);
        SoundManager.PlayEffect("BtnClip");
    }

    /// <summary>
    /// Moves the Enable/Disable animation from the old tab to newBtn; Play with time 0 restarts
    /// each state from its beginning on layer 0.
    /// </summary>
    void OnClickTabBtn(Button newBtn)
    {
        if (selectedTabBtn != null)
        {
            selectedTabBtn.GetComponent<Animator>().Play("Disable", 0, 0f);
        }
        selectedTabBtn = newBtn;
        selectedTabBtn.GetComponent<Animator>().Play("Enable", 0, 0f);
        // Calling SetAsFirstSibling from wing back to hair leaves the order hair, top, skirt,
        // shoe, headwear, wing after the six calls.
        wingBtn.transform.SetAsFirstSibling();
        headwearBtn.transform.SetAsFirstSibling();
        shoeBtn.transform.SetAsFirstSibling();
        skirtBtn.transform.SetAsFirstSibling();
        topBtn.transform.SetAsFirstSibling();
        hairBtn.transform.SetAsFirstSibling();
        // Moving the chosen tab last draws it over its neighbours in the UI.
        newBtn.transform.SetAsLastSibling();
    }

    void OnClickOpenSidePanel()
    {
        // Starts the share-container fade on layer 2 and shows the four action buttons; the side
        // panel itself animates on layer 1 through OpenSidePanel in OnShareContainerFadeOut.
        GetComponent<Animator>().Play("ShareContainerFadeOut", 2, 0f);
        SoundManager.PlayEffect("BtnClip");
        dressShowBtn.gameObject.SetActive(true);
        resetBtn.gameObject.SetActive(true);
        saveBtn.gameObject.SetActive(true);
        returnBtn.gameObject.SetActive(true);
    }

    void OnClickCloseSidePanel()
    {
        // Plays CloseSidePanel on layer 1 and hides the same four buttons; OnSidePanelClosed
        // brings the share container back on layer 2.
        GetComponent<Animator>().Play("CloseSidePanel", 1, 0f);
        SoundManager.PlayEffect("BtnClip");
        dressShowBtn.gameObject.SetActive(false);
        resetBtn.gameObject.SetActive(false);
        saveBtn.gameObject.SetActive(false);
        returnBtn.gameObject.SetActive(false);
    }

    void OnSidePanelClosed()
    {
        GetComponent<Animator>().Play("ShareContainerFadeIn", 2, 0f);
    }

    void OnShareContainerFadeOut()
    {
        GetComponent<Animator>().Play("OpenSidePanel", 1, 0f);
    }

    void OnClickReturn()
    {
        // Same ownership check as OnClickSave, again in a local that shadows the field.
        List<DressData> dressDatas = currentAvatarData.GetUnpossessedDressDatas();
        if (dressDatas.Count == 0)
        {
            // ResetClothes sets the working copy back to the baseline, so an owned but unsaved
            // try-on is dropped. For example, putting on an owned skirt and pressing Return
            // without Save writes the outfit from before the skirt.
            ResetClothes();
            SaveManager.mySaveData.SaveAvatarData(originAvatarData);
            BackToGarden();
        }
        else
        {
            // With unowned items worn, the player confirms leaving through an OK/Cancel alert.
            AlertPanel.Show(ValsaNor.Language.GetStr("UI", "P_Return"), AlertPanel.BTN_CANCEL_OK, OnAlertPanelCallback);
        }
    }

    void OnAlertPanelCallback(AlertCloseEvent evt)
    {
        // Only YES leaves the screen. Any other result keeps the panel open with the try-on
        // intact.
        if (evt.detail == AlertPanel.YES)
        {
            // Same exit path as the branch of OnClickReturn with nothing unowned, so the unowned
            // try-on is dropped and the baseline is written.
            ResetClothes();
            SaveManager.mySaveData.SaveAvatarData(originAvatarData);
            BackToGarden();
        }
    }
    #endregion

    void OnCoinChange(double coin)
    {
        // The amount is formatted by UnitUtil.RoundToString with 1 as its second argument, as is
        // the diamond label below.
        coinTxt.text = UnitUtil.RoundToString(coin, 1);
    }

    void OnDiamondChange(double diamond)
    {
        diamondTxt.text = UnitUtil.RoundToString(diamond, 1);
    }

    void BackToGarden()
    {
        // The change to the Garden state runs in the BlackMask.Play callback, not right away.
        BlackMask.Play(() =>
        {
            GameController.instance.SetState(GameController.GameState.Garden);
        });
    }

    void OnShare()
    {
        // Hands shareRect to the main camera's ShareDress.
        MainCamera.instance.ShareDress(shareRect);
    }
}
