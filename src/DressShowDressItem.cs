/*
 * Shows one dress in a list cell from a DressData value. Setting data replaces the cell's dress
 * avatar under avatarAnchor, scaled and offset by the dress's box values. A possessed dress gets
 * the bought tip and a disabled buy button, and a buy click is forwarded to onClickBuyBtn with
 * that dress.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DressShowDressItem : ItemRenderer
{

    public Button buyBtn;
    public Transform avatarAnchor;

    public Text tipTxt;
    public DBAvatar avatar;

    public System.Action<DressData> onClickBuyBtn;

    public override object data
    {
        set
        {
            base.data = value;
            DressData dressData = value as DressData;
            // A value that is not a DressData is stored but leaves the display unchanged.
            if (dressData != null)
            {
                if (avatar != null)
                {
                    avatar.Remove();
                }
                avatar = DBAvatarUtil.CreateDress(dressData.id, true, avatarAnchor);
                avatar.transform.localScale = Vector3.one * dressData.dressBoxScale;
                avatar.transform.localPosition = Vector3.zero + new Vector3(dressData.dressBoxOffsetX, dressData.dressBoxOffsetY, 0);

                if (ConfigHelper.GetManager<DressManager>().IsDressPossessed(dressData.id))
                {
                    tipTxt.gameObject.SetActive(true);
                    tipTxt.text = Language.GetStr("UI", "Pg_Bought");
                    buyBtn.interactable = false;
                }
                else
                {
                    tipTxt.gameObject.SetActive(false);
                    buyBtn.interactable = true;
                }
                // Removing the handler before adding it keeps a reused cell at a single click
                // handler.
                buyBtn.onClick.RemoveListener(OnBuyBtnClick);
                buyBtn.onClick.AddListener(OnBuyBtnClick);

            }
        }
        get
        {
            return base.data;
        }
    }

    public void OnBuyBtnClick()
    {
        if (onClickBuyBtn == null)
        {
            return;
        }
        onClickBuyBtn(data as DressData);
    }

}
