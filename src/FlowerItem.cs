/*
 * A list row for one flower. Setting data draws the icon, sized from FlowerManager's manageSize,
 * and shows either the owned count or, when none are owned, a gray material and no count.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class FlowerItem : ItemRenderer
{
    public Text numberTxt;
    public Image flowerIcon;

    public FlowerData flowerData;
    public override object data
    {
        get
        {
            return base.data;
        }
        set
        {
            base.data = value;
            // Any value that is not a FlowerData leaves flowerData null and the visuals unchanged.
            flowerData = value as FlowerData;
            if (flowerData != null)
            {
                // The size is applied once the sprite has been set, from the flower's
                // manage-screen config.
                FlowerUtil.GetSprite(flowerIcon, flowerData.id, () => {
                    var size = ConfigHelper.GetManager<FlowerManager>().GetData(flowerData.id).manageSize;
                    flowerIcon.SetSizeDelta(size);
                });
                if (flowerData.GetOwnCount() == 0)
                {
                    numberTxt.text = string.Empty;
                    flowerIcon.material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
                }
                else
                {
                    numberTxt.text = "x" + flowerData.GetOwnCount();
                    flowerIcon.material = null;
                }
            }
        }
    }

    public static FlowerItem Create(Transform parent)
    {
        return ResourceManager.Instantiate<FlowerItem>("Prefab/UI/Flower", "FlowerItem", parent);
    }

    public override void OnClick()
    {
        base.OnClick();
        SoundManager.PlayEffect("BtnClip");
    }
}
