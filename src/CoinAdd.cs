/*
 * Shows a floating "+amount" popup at the main panel's status text, then shifts it 20 units right
 * and 20 down from that point.
 */
using ValsaNor;
using UnityEngine;

public class CoinAdd : PopUpPanel
{
    public static CoinAdd Create(double value)
    {
        // Without a main panel there is nothing to parent the popup to or place it by, so no popup
        // is made and callers get null.
        if(MainPanel.instance == null)
        {
            return null;
        }
        // The value is shortened by UnitUtil.RoundToString before the plus sign is added.
        var coinAdd = PopUpManager.AddPopUp<CoinAdd>("Prefab/UI/Main/CoinAdd", MainPanel.instance.transform);
        coinAdd.titleTxt.text = "+" + UnitUtil.RoundToString(value);
        coinAdd.transform.position = MainPanel.instance.statusTxt.transform.position;
        (coinAdd.transform as RectTransform).anchoredPosition += new Vector2(20, -20);
        return coinAdd;
    }
}
