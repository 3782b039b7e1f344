/*
 * Skill button cell. Assigning a SkillData loads its icon and sets the enabled state from the
 * skill's level, and a ControlManager event keeps that state current. A throttled FixedUpdate
 * shows the remaining duration or cooldown with the mask and fill images.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SkillItemRenderer : ItemRenderer {
    public Image icon;
    public Image maskImg;
    public Image cdImag;
    public Text label;
    float lastCheckTime;

    void Awake() {
        ControlManager.ControlDataStatusChanged.AddListener(OnStatusChanged);
    }

    void OnDestroy() {
        ControlManager.ControlDataStatusChanged.RemoveListener(OnStatusChanged);
    }

    public override object data {
        get {
            return base.data;
        }
        set {
            base.data = value;
            SkillData skillData = value as SkillData;
            if(skillData != null) {
                SpriteCache.GetSprite("Sprite/Icon/" + skillData.icon, skillData.icon, (sprite) => {
                    icon.sprite = sprite;
                });
                OnStatusChanged(skillData);
            }
        }
    }

    void OnStatusChanged(ControlData changedData) {
        // Events arrive for any ControlData, so only the one held by this renderer, compared by
        // reference, is acted on. Level 0 means grayed out and not clickable.
        if(data == changedData) {
            if(changedData.GetLevel() > 0) {
                icon.material = null;
                GetComponent<Button>().interactable = true;
            } else {
                icon.material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
                GetComponent<Button>().interactable = false;
            }
        }
    }

    void FixedUpdate() {
        Handle(data as SkillData);
    }

    void Handle(SkillData skillData) {
        // Handle runs at most once per 0.1 s of GameTime; lastCheckTime starts at 0.
        if(GameTime.time - lastCheckTime < 0.1f) return;
        lastCheckTime = GameTime.time;
        // A running skill shows its remaining duration with the mask on. The cooldown branch is
        // checked only once the duration is over.
        if(skillData.GetSkillDuration() > 0) {
            label.text = NumberUtil.GetTimeString(skillData.GetSkillDuration(), false);
            maskImg.gameObject.SetActive(true);
        } else {
            if(skillData.GetCD() > 0) {
                label.text = NumberUtil.GetTimeString(skillData.GetCD(), false);
                cdImag.fillAmount = 1 - (skillData.GetCD() / skillData.cd);
                maskImg.gameObject.SetActive(true);
                // During cooldown the icon takes the mask's sprite; the real icon is fetched again
                // below once the cooldown ends.
                icon.sprite = maskImg.sprite;
            } else {
                // Once the cooldown is over the mask hides, the fill empties and the icon comes back.
                if(maskImg.gameObject.activeSelf) {
                    maskImg.gameObject.SetActive(false);
                    cdImag.fillAmount = 0;
                    SpriteCache.GetSprite("Sprite/Icon/" + skillData.icon, skillData.icon, (sprite) => {
                        icon.sprite = sprite;
                    });
                }
            }
        }
    }
}
