/*
 * Charges and displays prices for the current player. Pay checks the balance in Session.myUserData
 * and deducts only coins and diamonds; diamonds spent also count toward the CostDiamond
 * achievement. Every other price type, Free included, makes Pay return false without charging. The
 * display helpers show the currency icon and the amount rounded to a whole number.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class PriceUtil
{
    public static bool Pay(Price price)
    {
        if (price.priceType == Price.PriceType.Coin)
        {
            if (Session.myUserData.coin < price.value)
            {
                return false;
            }

            // Coins go through SpendCoin, while diamonds below are subtracted directly.
            Session.myUserData.SpendCoin(price.value);
            return true;
        }
        else if (price.priceType == Price.PriceType.Diamond)
        {
            if (Session.myUserData.diamond < price.value)
            {
                return false;
            }
            Session.myUserData.diamond -= price.value;
            ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.CostDiamond, price.value);
            return true;
        }
        
            return false;
    }

    public static void Display(Price price, Text txt, Image img, RectTransform layout)
    {
        Display(price, txt, img);
        // Rebuilds the layout at once so its size fits the new text and icon in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(layout);
    }
    public static void Display(Price price, Text txt, Image img)
    {
        img.sprite = GetSprite(price.priceType);
        txt.text =  price.value.ToString("0");
    }

    public static Sprite GetSprite(Price.PriceType priceType)
    {
        if (priceType == Price.PriceType.Coin)
        {
            return ResourceManager.Get<Sprite>("Sprite/Icon", "Gold");
        }
        else if (priceType == Price.PriceType.Diamond)
        {
            return ResourceManager.Get<Sprite>("Sprite/Icon", "BlueDiamond");
        }
        else
        {
            return null;
        }
    }

    public static string GetName(Price.PriceType priceType)
    {
        if (priceType == Price.PriceType.Coin)
        {
            return Language.GetStr("Common", "Coin");
        }
        else if(priceType == Price.PriceType.Diamond)
        {
            return Language.GetStr("Common", "Diamond");
        }
        return string.Empty;
    }
}
