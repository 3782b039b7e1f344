/*
 * Shows one flower's detail: its owned and plantable counts, its buy price, and buttons to plant,
 * retrieve and buy. Show stores the FlowerData and adds the button listeners, which OnPanelClosed
 * removes. After each action, RefreshPanel redraws every label and button state from that data.
 * Planting and retrieving go through Garden.instance first, and the slot number is then recorded
 * in FlowerManager. Buying the first copy fades the icon from gray to color in Update.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class FlowerDetailPanel : PopUpPanel
{
    public static FlowerDetailPanel instance;
    public Button closeBtn;
    /// <summary>
    /// Hidden on every refresh and shown only after a successful purchase.
    /// </summary>
    public GameObject ratoteIcon;
    public Text numberTxt;
    public Text tipTxt;
    public Image flowerIcon;
    public Button flowerBtn;
    public Transform uiFlashAnchor;
    public Button retrieveBtn;
    public Button buyBtn;
    public Text retrieveTxt;
    public Text buyTxt;
    public Image priceIcon;

    public FlowerData flowerData;

    /// <summary>
    /// The data is stored before Show and RefreshPanel run, because the refresh reads it.
    /// </summary>
    public void Show(FlowerData flowerData)
    {
        instance = this;
        this.flowerData = flowerData;
        Show();

        RefreshPanel();
        flowerBtn.onClick.AddListener(OnClickFlower);
        closeBtn.onClick.AddListener(OnClickClose);
        retrieveBtn.onClick.AddListener(OnClickRetrieve);
        buyBtn.onClick.AddListener(OnClickBuy);
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        flowerBtn.onClick.RemoveListener(OnClickFlower);
        closeBtn.onClick.RemoveListener(OnClickClose);
        retrieveBtn.onClick.RemoveListener(OnClickRetrieve);
        buyBtn.onClick.RemoveListener(OnClickBuy);
    }

    public void RefreshPanel()
    {
        ratoteIcon.SetActive(false);
        titleTxt.text = FlowerUtil.GetName(flowerData.id);
        retrieveTxt.text = Language.GetStr("UI", "H_BtnLab1");
        PriceUtil.Display(flowerData.unlockPrice, buyTxt, priceIcon, buyBtn.targetGraphic.rectTransform);
        // An unowned flower gets no counts, a gray material and a disabled plant button.
        if (flowerData.GetOwnCount() == 0)
        {
            tipTxt.text = string.Empty;
            numberTxt.text = string.Empty;
            retrieveBtn.gameObject.SetActive(false);
            flowerBtn.interactable = false;
            flowerIcon.material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
        }
        else
        {
            flowerIcon.material = null;
            // The flower is owned, but every copy is already planted, so the tip says so and
            // planting is disabled.
            if (flowerData.GetCanPlantNumber() == 0)
            {
                tipTxt.text = Language.GetStr("UI", "H_AllPlanted");
                numberTxt.text = string.Empty;
                retrieveBtn.gameObject.SetActive(true);
                flowerBtn.interactable = false;
            }
            else
            {
                tipTxt.text = Language.GetStr("UI", "H_PlantTip");
                numberTxt.text = "x" + flowerData.GetCanPlantNumber();
                retrieveBtn.gameObject.SetActive(false);
                flowerBtn.interactable = true;
            }
        }

        // The planted count decides the retrieve button last, overriding what the branches above
        // set.
        if (flowerData.GetPlantedCount() == 0)
        {
            retrieveBtn.gameObject.SetActive(false);
        }
        else
        {
            retrieveBtn.gameObject.SetActive(true);
        }
        // The size is applied in the callback, after the sprite has been set, using the flower's
        // cardSize.
        FlowerUtil.GetSprite(flowerIcon, flowerData.id, () => {
            flowerIcon.SetSizeDelta(flowerData.cardSize);
        });
    }

    public static FlowerDetailPanel Create()
    {
        return ResourceManager.Instantiate<FlowerDetailPanel>("Prefab/UI/Flower", "FlowerDetailPanel", MainCanvas.GetMiddle());
    }

    /// <summary>
    /// Unlock fade state: Update runs the gray-to-color fade over unlockDuration seconds while
    /// unlockAnim is set.
    /// </summary>
    public bool unlockAnim;
    public float unlockTimer;
    public float unlockDuration;

    public void Update()
    {
        if (!unlockAnim)
        {
            return;
        }

        unlockTimer += Time.deltaTime;
        if (unlockTimer >= unlockDuration)
        {
            unlockAnim = false;
            flowerIcon.material.SetFloat("_GrayLerp", 0);
        }
        else
        {
            // Example: with a duration of 0.25 and 0.1 elapsed, _GrayLerp is Lerp(1, 0, 0.4) =
            // 0.6. Once the duration has passed, it is pinned at 0 and the animation stops.
            var value = Mathf.Lerp(1, 0, unlockTimer / unlockDuration);
            flowerIcon.material.SetFloat("_GrayLerp", value);
        }
    }

    public void OnClickFlower()
    {
        var slot = Garden.instance.PlantToNextSlot(flowerData.id);
        // A null slot means no free slot was found, so the player gets an alert and nothing is
        // recorded.
        if (slot == null)
        {
            AlertPanel.Show(Language.GetStr("Common", "NoValidSlot"));
            SoundManager.PlayEffect("BubbleClip");
        }
        else
        {
            slot.flower.PlayFlash();
            var number = Garden.instance.GetSlotNumber(slot);
            // The planted flower is recorded in FlowerManager under its garden slot number.
            ConfigHelper.GetManager<FlowerManager>().AddPlant(slot.flowerId, number);
            RefreshPanel();
            SoundManager.PlayEffect("FlowerClip");
        }
    }

    public void OnClickClose()
    {
        Close();
        // Create returns the single manage-panel instance, so the list refreshes to show the
        // changed counts.
        FlowerManagePanel.Create().RefreshPanel();
        SoundManager.PlayEffect("CloseClip");
    }

    public void OnClickRetrieve()
    {
        var slot = Garden.instance.RetrieveFromNextSlot(flowerData.id);
        // A null slot means nothing was retrieved; the panel is still refreshed.
        if (slot != null)
        {
            var number = Garden.instance.GetSlotNumber(slot);
            ConfigHelper.GetManager<FlowerManager>().RemovePlant(number);
        }
        RefreshPanel();
        SoundManager.PlayEffect("BtnClip");
    }

    public void OnClickBuy()
    {
        // GetMoney is passed to CheckAndPay. When payment fails, nothing is added and only the
        // bubble sound plays.
        if (!Session.myUserData.CheckAndPay(flowerData.unlockPrice, GetMoney))
        {
            SoundManager.PlayEffect("BubbleClip");
            return;
        }

        flowerData.AddOwn(1);
        RefreshPanel();

        ratoteIcon.SetActive(true);

        // Only the first copy plays the flash and the gray-to-color fade.
        if (flowerData.GetOwnCount() == 1)
        {
            ResourceManager.Instantiate("Prefab/UI/Flower", "UIFlash", uiFlashAnchor);
            // A new copy of the material is made, so setting _GrayLerp does not change the shared
            // gray material used by other icons.
            flowerIcon.material = new Material(ResourceManager.Get<Material>("Effect", "GrayImageMaterial"));
            unlockAnim = true;
            unlockTimer = 0;
            unlockDuration = 0.25f;
        }

        SoundManager.PlayEffect("BtnClip");
    }

    /// <summary>
    /// Closes this panel and the manage panel.
    /// </summary>
    private void GetMoney()
    {
        this.Close();
        FlowerManagePanel.Create().Close();
    }
}
