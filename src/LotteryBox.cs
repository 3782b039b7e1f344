/*
 * One card of a lottery draw, showing a dress avatar, a price, or a flower icon according to its
 * LotteryData type. Show can be called again on the same box, and it removes any earlier avatar
 * before drawing the new prize. A click is passed to the onClick delegate with this box, and
 * PlayFlip runs the flip animation.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class LotteryBox : PopUpPanel
{
    public Transform outline;
    public Button button;
    public RectTransform layout;
    public Transform avatarAnchor;
    public Image icon;
    public Text txt;

    public LotteryData lotteryData;
    public DBAvatar dbAvatar;

    public System.Action<LotteryBox> onClick;

    public void Show(LotteryData lotteryData)
    {
        this.lotteryData = lotteryData;
        // The earlier prize's avatar is removed so avatars do not pile up under the anchor.
        if (dbAvatar != null)
        {
            dbAvatar.Remove();
        }

        Show();
        outline.gameObject.SetActive(false);

        if (lotteryData.type == LotteryData.Type.Dress)
        {
            icon.gameObject.SetActive(false);
            txt.gameObject.SetActive(false);
            dbAvatar = DBAvatarUtil.CreateDress(lotteryData.dressId, true, avatarAnchor);
            var dressData = ConfigHelper.GetManager<DressManager>().GetData<DressData>(lotteryData.dressId);
            // The dress config supplies the avatar's offset and scale within the box.
            dbAvatar.transform.localPosition = new Vector3(dressData.dressBoxOffsetX, dressData.dressBoxOffsetY);
            dbAvatar.transform.localScale = Vector3.one * dressData.dressBoxScale;
        }
        else if(lotteryData.type == LotteryData.Type.Price)
        {
            icon.transform.SetLocalPositionY(7.5f);
            icon.gameObject.SetActive(true);
            txt.gameObject.SetActive(true);
            // The icon is forced to 80x80 after PriceUtil.Display has set it.
            PriceUtil.Display(lotteryData.price, txt, icon, layout);
            (icon.transform as RectTransform).sizeDelta = Vector2.one * 80f;
        }
        else if(lotteryData.type == LotteryData.Type.Flower)
        {
            // Resets the icon's height, which a price card raises to 7.5.
            icon.transform.SetLocalPositionY(0);
            icon.gameObject.SetActive(true);
            txt.gameObject.SetActive(false);
            var data = ConfigHelper.GetManager<FlowerManager>().GetData<FlowerData>(lotteryData.flowerId);
            FlowerUtil.GetSprite(icon, data.id, () => {
                icon.SetSizeDelta(data.manageSize);
            });
        }

        // OnPanelClosed removes this listener.
        button.onClick.AddListener(OnClick);
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();
        button.onClick.RemoveListener(OnClick);
    }

    public static LotteryBox Create(Transform parent)
    {
        return ResourceManager.Instantiate<LotteryBox>("Prefab/UI/Main", "LotteryBox", parent);
    }

    public void PlayFlip()
    {
        GetComponent<Animator>().Play("Flip", 0, 0);
        SoundManager.PlayEffect("BubbleClip");
    }

    public void OnClick()
    {
        // With no delegate set, the click does nothing and plays no sound.
        if (onClick == null)
        {
            return;
        }
        onClick(this);
        SoundManager.PlayEffect("BtnClip");
    }
}
