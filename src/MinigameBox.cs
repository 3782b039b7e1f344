/*
 * Shows a flower tile. Assigning a flower id string as data resets the tile and loads the flower
 * sprite, then sizes the sprite from that flower's minigame size once it has loaded. PlayWrong
 * plays a failure animation on layer 0.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class MinigameBox : ItemRenderer
{
    public Button button;
    public Image flowerImg;
    public Image tickImg;

    public string flowerId;

    #region Properties
    public override object data
    {
        get
        {
            return base.data;
        }
        set
        {
            base.data = value;
            // Any non-string value yields null here, and then the tile's look is left unchanged.
            flowerId = value as string;

            if (flowerId != null)
            {
                tickImg.gameObject.SetActive(false);

                // Resets the local transform, so a tile placed under a new parent sits at that
                // parent's origin at normal size.
                transform.localScale = Vector3.one;
                transform.localPosition = Vector3.zero;
                transform.localEulerAngles = Vector3.zero;

                FlowerUtil.GetSprite(flowerImg, flowerId, () =>
                {
                    // The resize runs in the load callback, after the sprite has been assigned.
                    flowerImg.SetSizeDelta(ConfigHelper.GetManager<FlowerManager>().GetData(flowerId).minigameSize);
                });
            }
        }
    }
    #endregion Properties

    #region Methods
    public static MinigameBox Create(Transform parent)
    {
        return ResourceManager.Instantiate<MinigameBox>("Prefab/UI/Minigame", "MinigameBox", parent);
    }

    public void PlayWrong()
    {
        GetComponent<Animator>().Play("Wrong", 0, 0f);
    }
    #endregion Methods
}
