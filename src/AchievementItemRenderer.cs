/*
 * Shows one achievement group as a list row and lets the player claim its reward. Setting data
 * fills texts, icons and the progress bar from an AchieveItemData; a click claims through
 * AchieveManager and reloads the owning list so rows show the new tier.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class AchievementItemRenderer : ItemRenderer
{
    public Button button;
    public Text title;
    public Text leftDes;
    public Text rightDes;
    public Text number;
    public Image leftIcon;
    public Image rigthIcon;
    public Slider slider;
    private void Awake()
    {
        button.onClick.AddListener(OnButtonClick);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnButtonClick);
    }

    public override object data
    {
        set
        {
            base.data = value;
            var achieveData = value as AchieveItemData;
            title.text = achieveData.GetName();
            leftDes.text = achieveData.GetDescription();
            // Shows the diamond reward, matching the diamond icon set below.
            number.text = achieveData.GetDiamond().ToString();
            rightDes.text = Language.GetStr("Object", "AchieveItem_BtnLab1");
            achieveData.SetIcon(leftIcon);
            slider.value = achieveData.GetProgress();
            // The button only works at full progress; Reward checks the goal again anyway.
            button.interactable = achieveData.GetProgress() >= 1;
            rigthIcon.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", "BlueDiamond");
        }
        get
        {
            return base.data;
        }
    }

    public void OnButtonClick()
    {
        ConfigHelper.GetManager<AchieveManager>().GetReward((data as AchieveItemData).achieveType);
        listView.Reload();
    }
}
