/*
 * List cell for one outfit. Assigning data rebuilds its avatar preview, switches the buy button
 * between an owned state and a priced state, and fits the price text into the layout. Clicks are
 * passed to the onClickBuyBtn callback with the current DressData.
 */
using System;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class DressItem : ItemRenderer {
    public Transform avatarAnchor;
    public RectTransform priceLayout;
    public Button buyBtn;
    public Image buyImg;
    public Text buyTxt;
    DBAvatar avatar;
    public Action<DressData> onClickBuyBtn;

    public override object data {
        get {
            return base.data;
        }
        set {
            base.data = value;
            DressData dressData = value as DressData;
            if(dressData != null) {
                // A renderer can be given new data many times, so the old preview is removed
                // before a new one is built under avatarAnchor.
                if(avatar != null) {
                    avatar.Remove();
                }

                avatar = DBAvatarUtil.CreateDress(dressData.id, true, avatarAnchor);
                avatar.transform.localScale = Vector3.one * dressData.dressBoxScale;
                avatar.transform.localPosition = Vector3.zero + new Vector3(dressData.dressBoxOffsetX, dressData.dressBoxOffsetY, 0);

                // An owned dress shows the label before a tick, with the button disabled and
                // grayed. Otherwise the icon comes before the label, and the button is enabled
                // with its material cleared.
                if(ConfigHelper.GetManager<DressManager>().IsDressPossessed(dressData.id)) {
                    buyTxt.transform.SetAsFirstSibling();
                    buyImg.transform.SetAsLastSibling();
                    buyTxt.text = Language.GetStr("UI", "P_BtnLab2");
                    buyImg.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", "Tick");
                    buyBtn.interactable = false;
                    buyBtn.targetGraphic.material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
                } else {
                    buyTxt.transform.SetAsLastSibling();
                    buyImg.transform.SetAsFirstSibling();
                    // Free items show no price; the text and icon of a previous item are cleared.
                    if(dressData.price.priceType != Price.PriceType.Free) {
                        PriceUtil.Display(dressData.price, buyTxt, buyImg);
                    } else {
                        buyTxt.text = string.Empty;
                        buyImg.sprite = null;
                    }
                    buyBtn.interactable = true;
                    buyBtn.targetGraphic.material = null;
                }

                // The layout is rebuilt first so the text width is current. Text wider than 67.5
                // (say 80) is fixed at 67.5, with best fit on and the size fitter off; otherwise
                // the fitter sizes the text again.
                LayoutRebuilder.ForceRebuildLayoutImmediate(priceLayout);
                if(buyTxt.rectTransform.rect.width > 67.5f) {
                    Vector2 sizeDelta = buyTxt.rectTransform.sizeDelta;
                    sizeDelta.x = 67.5f;
                    buyTxt.rectTransform.sizeDelta = sizeDelta;
                    buyTxt.resizeTextForBestFit = true;
                    buyTxt.GetComponent<ContentSizeFitter>().enabled = false;
                } else {
                    buyTxt.resizeTextForBestFit = false;
                    buyTxt.GetComponent<ContentSizeFitter>().enabled = true;
                }
                // A second rebuild applies the width limit or the restored fitter at once.
                LayoutRebuilder.ForceRebuildLayoutImmediate(priceLayout);
                // Removing before adding keeps a single click handler however often data is set.
                buyBtn.onClick.RemoveListener(OnBuyBtnClick);
                buyBtn.onClick.AddListener(OnBuyBtnClick);
            }
        }
    }

    void OnBuyBtnClick() {
        // With no callback set, the click is ignored and no sound plays.
        if(onClickBuyBtn == null) return;
        onClickBuyBtn(data as DressData);
        SoundManager.PlayEffect("BtnClip", 1);
    }

    public static DressItem Create(Transform parent) {
        return ResourceManager.Instantiate("Prefab/UI/DressRoom", "DressItem", parent).GetComponent<DressItem>();
    }
}
