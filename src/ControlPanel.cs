/*
 * Popup with tabs of control items, coin and diamond totals, and three garden rate buttons. Only
 * one instance is kept: Create makes it and OnWillClose clears it. InitData recomputes the flower
 * count and the two rate texts on Show, on any control status change, and when skill 1 or 3 is
 * used. The totals follow the user's coin and diamond events. ToRecharge moves the game to the
 * Garden state if needed, then opens the panel and scrolls to the tab for the currency being
 * sought.
 */
using ValsaNor;
using static ValsaNor.CallBackUtil;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControlPanel : PopUpPanel {

    public NavTab navTab;
    public Button coinPersonBtn;
    public Button personBtn;
    public Button flowerBtn;
    public Button closeBtn;
    public ScrollRect scrollRect;
    public Text coinTxt;
    public Text diamondTxt;
    public Text flowerTxt;
    public Text personTxt;
    public Text coinPersonTxt;

    /// <summary>
    /// Set only by Create; OnWillClose resets it to null so the next Create builds a new popup.
    /// </summary>
    public static ControlPanel instance;

    /// <summary>
    /// Price saved by ToRecharge for ScrollToRecharge, which may run later from a state change
    /// event.
    /// </summary>
    private static Price rechargePrice;

    void Awake() {

        // ScrollTo picks tabs by (int)controlClass - 1, so the first title's tab is reached by the
        // class whose value is 1.
        string[] titleNameList = new string[] { Language.GetStr("SkillName", "Ability1"), Language.GetStr("UI", "F_ElfLab"), Language.GetStr("UI", "F_MagicLab"), Language.GetStr("UI", "F_StoreLab") };
        navTab.SetTitles(titleNameList);

        // These strings equal GardenStatePanel.COINPERSON and PERSON, which are the only kinds for
        // which GardenStatePanel.Create opens a popup.
        coinPersonBtn.onClick.AddListener(() => {
            OnButtonClick("coinPerson");
            SoundManager.PlayEffect("BubbleClip");
        });

        personBtn.onClick.AddListener(() => {
            OnButtonClick("person");
            SoundManager.PlayEffect("BubbleClip");
        });

        flowerBtn.onClick.AddListener(() => {
            FlowerManagePanel.Create();
            SoundManager.PlayEffect("BubbleClip");
        });

        closeBtn.onClick.AddListener(() => {
            Close();
            SoundManager.PlayEffect("CloseClip");
        });

        ControlManager.ControlDataStatusChanged.AddListener(OnControlDataStatusChanged);
        ControlManager.SkillUsed.AddListener(OnSkillUsed);
        Session.myUserData.CoinChanged.AddListener(OnCoinChanged);
        Session.myUserData.DiamondChanged.AddListener(OnDiamondChanged);

        // Calls both handlers once, so the totals show before any change event arrives.
        OnCoinChanged(Session.myUserData.coin);
        OnDiamondChanged(Session.myUserData.diamond);
    }

    void OnDestroy() {
        coinPersonBtn.onClick.RemoveAllListeners();
        personBtn.onClick.RemoveAllListeners();
        flowerBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.RemoveAllListeners();

        ControlManager.ControlDataStatusChanged.RemoveListener(OnControlDataStatusChanged);
        ControlManager.SkillUsed.RemoveListener(OnSkillUsed);
        Session.myUserData.CoinChanged.RemoveListener(OnCoinChanged);
        Session.myUserData.DiamondChanged.RemoveListener(OnDiamondChanged);
    }

    void OnCoinChanged(double value) {
        coinTxt.text = UnitUtil.RoundToString(value, 1);
    }

    void OnDiamondChanged(double value) {
        diamondTxt.text = UnitUtil.RoundToString(value, 1);
    }

    public override void Show() {
        base.Show();
        SkillManager skm = ConfigHelper.GetManager<SkillManager>();

        // Skills "1" and "3" drive the animations of the two rate texts; calling the handler on
        // Show brings those animations in line with the current durations.
        OnSkillUsed(skm.GetData("1"));
        OnSkillUsed(skm.GetData("3"));

        InitData();
    }

    void OnSkillUsed(ControlData controlData) {
        SkillData skillData = controlData as SkillData;
        if (skillData == null) {
            return;
        }

        Debug.Log("skill : " + skillData.id + " duration : " + skillData.GetSkillDuration());

        // A positive duration plays SkillDuration, and otherwise StopSkillDuration plays. Skills
        // other than "1" and "3" neither animate nor refresh.
        if (skillData.id == "1") {
            if (skillData.GetSkillDuration() > 0) {
                personTxt.GetComponent<Animator>().Play("SkillDuration");
            } else {
                personTxt.GetComponent<Animator>().Play("StopSkillDuration");
            }

            InitData();
        } else if (skillData.id == "3") {
            if (skillData.GetSkillDuration() > 0) {
                coinPersonTxt.GetComponent<Animator>().Play("SkillDuration");
            } else {
                coinPersonTxt.GetComponent<Animator>().Play("StopSkillDuration");
            }

            InitData();
        }
    }

    void OnControlDataStatusChanged(ControlData data) {
        InitData();
    }

    public void InitData() {
        flowerTxt.text = ConfigHelper.GetManager<FlowerManager>().GetUnlockedDataNumber().ToString();
        // The person rate is shown multiplied by 60: a base of 0.5 plus 0.25 shows 45. The
        // coin-per-person rate is not scaled.
        personTxt.text = UnitUtil.RoundToString((ControlManager.GetGardenData().GetPerson() + ControlManager.GetPersonAddition()) * 60, 1);
        coinPersonTxt.text = UnitUtil.RoundToString(ControlManager.GetGardenData().GetCoinPerson() + ControlManager.GetCoinPersonAddition(), 1);
    }

    public override void OnWillClose() {
        instance = null;
    }

    public void OnButtonClick(string rateKind) {
        GardenStatePanel.Create(rateKind);
    }

    public void ScrollTo(ControlData.ControlClass controlClass, int position) {
        // The tab is switched before its view is asked to scroll; a class whose value is 3 selects
        // tab index 2.
        navTab.navTabIndex = (int)controlClass - 1;
        ControlView controlView = navTab.viewStack.viewArr[navTab.navTabIndex] as ControlView;
        controlView.ScrollTo(position);
    }

    public static ControlPanel Create() {

        if (instance == null) {
            instance = PopUpManager.AddPopUp<ControlPanel>("Prefab/UI/Control/ControlPanel");
        }
        return instance;
    }

    public static void ToRecharge(Price price) {
        rechargePrice = price;
        // In Garden the scroll happens now. Otherwise ScrollToRecharge is subscribed before
        // SetState, so the resulting StateChanged reaches it.
        if (GameController.instance.GetState() == GameController.GameState.Garden) {
            ScrollToRecharge();
        } else {
            GameController.instance.StateChanged.AddListener(ScrollToRecharge);
            GameController.instance.SetState(GameController.GameState.Garden);
        }

    }

    private static void ScrollToRecharge() {
        // Removing the listener first makes it run once per ToRecharge call.
        GameController.instance.StateChanged.RemoveListener(ScrollToRecharge);

        // Create guarantees instance is set before ScrollTo is called on it.
        ControlPanel.Create();

        // Coin prices open the Magic tab and diamond prices open the Shop tab; any other type
        // opens the panel without scrolling.
        if (rechargePrice.priceType == Price.PriceType.Coin) {
            instance.ScrollTo(ControlData.ControlClass.Magic, 0);
        } else if (rechargePrice.priceType == Price.PriceType.Diamond) {
            instance.ScrollTo(ControlData.ControlClass.Shop, 0);
        }
    }
}
