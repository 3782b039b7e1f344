/*
 * Shows one outfit show in detail and lets the player rate it in five categories, like it and buy
 * its dresses. Show(detailData) fills the inherited fields and subscribes the slider and button
 * handlers, and OnPanelClosed removes them through DelayCall. Rate or Reset enters rate mode with
 * every slider at zero, and each slider handler stores its value in a public field. Submit sends
 * the five values once all are above zero, and on success SetScore folds them into the shown
 * averages. Buying goes through OnClickBuy for one dress and OnClickBuyAll for every dress not yet
 * possessed.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using LitJson;


public class DressShowDetailRatePanel : DressShowDetailPanel
{
    public float cuteSliderValue;
    public float graceSliderValue;
    public float vividSliderValue;
    public float simpleSliderValue;
    public float glorySliderValue;
    /// <summary>
    /// Set to this panel each time Show(detailData) runs; nothing in this class clears it.
    /// </summary>
    public static DressShowDetailRatePanel instance;
    /// <summary>
    /// Averages last computed by SetScore, which also writes them back into detailData.
    /// </summary>
    float cuteScore;
    float graceScore;
    float vividScore;
    float simpleScore;
    float gloryScore;

    /// <summary>
    /// When the Animator has a PanelClose2 state on layer 0, only the animation is started here;
    /// without that state OnPanelClosed runs immediately.
    /// </summary>
    public override void Close()
    {
        WillClose.Invoke();
        this.OnWillClose();
        var anim = GetComponent<Animator>();
        var hasClose2 = anim != null && anim.HasState(0, Animator.StringToHash("PanelClose2"));
        if (hasClose2)
        {
            anim.Play("PanelClose2", 0, 0);
        }
        else
        {
            this.OnPanelClosed();
        }
    }

    /// <summary>
    /// Same choice as Close: play PanelShow2 if it exists on layer 0, otherwise call OnPanelShown
    /// at once.
    /// </summary>
    public override void Show()
    {
        base.Show();
        WillShow.Invoke();
        this.OnWillShow();
        var anim = GetComponent<Animator>();
        var hasOpen2 = anim != null && anim.HasState(0, Animator.StringToHash("PanelShow2"));
        if (hasOpen2)
        {
            anim.Play("PanelShow2", 0, 0);
        }
        else
        {
            this.OnPanelShown();
        }
    }

    public void Show(DressShowDetailData detailData)
    {
        instance = this;
        this.detailData = detailData;
        avatarData = detailData.avatarData;

        Show();

        originTitle = detailData.title;
        originContent = detailData.content;
        praiseBtn.gameObject.SetActive(true);
        commentBtn.gameObject.SetActive(true);
        shareBtn.gameObject.SetActive(true);
        buyBtn.gameObject.SetActive(true);
        rateBtn.gameObject.SetActive(true);

        titleInputField.text = originTitle;
        contentInputField.text = originContent;

        RefreshTotalCost();

        // Each listener added here has a matching RemoveListener in OnPanelClosed, and they are
        // added again on every Show(detailData) call.
        cuteSlider.onValueChanged.AddListener(OnCuteSliderChanged);
        graceSlider.onValueChanged.AddListener(OnGraceSliderChanged);
        vividSlider.onValueChanged.AddListener(OnVividSliderChanged);
        simpleSlider.onValueChanged.AddListener(OnSimpleSliderChanged);
        glorySlider.onValueChanged.AddListener(OnGlorySliderChanged);

        rateBtn.onClick.AddListener(OnClickRate);
        resetRateBtn.onClick.AddListener(OnClickResetRate);
        submitBtn.onClick.AddListener(OnClickSubmit);
        buyBtn.onClick.AddListener(OnClickBuyAll);
        InitPraise();
        praiseBtn.onClick.AddListener(OnPraiseBtnClick);
        // This lambda does not close the panel. It registers on Closed the reopening of the show
        // list through DressShowPanel.Create().Show2(), and it plays the close sound.
        returnBtn.onClick.AddListener(() =>
        {
            Closed.AddListener(() =>
            {
                var panel = DressShowPanel.Create();
                panel.Show2();
            });

            SoundManager.PlayEffect("CloseClip");
        });
    }




    /// <summary>
    /// The base close handling and the listener removal are both deferred through DelayCall with an
    /// argument of 1. returnBtn uses RemoveAllListeners because its handler is a lambda with no
    /// stored reference.
    /// </summary>
    public override void OnPanelClosed()
    {
        DelayCall.Call(() =>
        {
            base.OnPanelClosed();
            cuteSlider.onValueChanged.RemoveListener(OnCuteSliderChanged);
            graceSlider.onValueChanged.RemoveListener(OnGraceSliderChanged);
            vividSlider.onValueChanged.RemoveListener(OnVividSliderChanged);
            simpleSlider.onValueChanged.RemoveListener(OnSimpleSliderChanged);
            glorySlider.onValueChanged.RemoveListener(OnGlorySliderChanged);

            rateBtn.onClick.RemoveListener(OnClickRate);
            resetRateBtn.onClick.RemoveListener(OnClickResetRate);
            submitBtn.onClick.RemoveListener(OnClickSubmit);
            buyBtn.onClick.RemoveListener(OnClickBuyAll);
            praiseBtn.onClick.RemoveListener(OnPraiseBtnClick);
            returnBtn.onClick.RemoveAllListeners();
        }, 1);
    }

    /// <summary>
    /// Hides the base static Create, so callers get this type from the generic factory.
    /// </summary>
    new public static DressShowDetailRatePanel Create()
    {
        return DressShowDetailPanel.Create<DressShowDetailRatePanel>();
    }

    /// <summary>
    /// Every renderer handed out gets onClickBuyBtn reassigned, so reused cells also route their
    /// buy click to OnClickBuy.
    /// </summary>
    public override ItemRenderer ItemRendererForPosition(int position)
    {
        DressShowDressItem dressItem = base.ItemRendererForPosition(position) as DressShowDressItem;
        dressItem.onClickBuyBtn = OnClickBuy;
        return dressItem;
    }


    public void OnClickBuy(DressData dressData)
    {
        DressRoomDetailPanel.Create(dressData, OnBuyed, this);
    }

    /// <summary>
    /// Reloading the list makes each DressShowDressItem check ownership again, so the dress just
    /// bought shows its bought tip and a disabled button.
    /// </summary>
    public void OnBuyed(DressData dressData)
    {
        this.listView.Reload();
        RefreshTotalCost();
    }

    public override void OnClickReturn()
    {
        Close();
    }

    public void OnClickRate()
    {
        EnterRateMode();
    }
    /// <summary>
    /// Does the same as OnClickRate: every slider and every stored value goes back to zero.
    /// </summary>
    public void OnClickResetRate()
    {
        EnterRateMode();
    }
    /// <summary>
    /// Each of the five stored values must be above zero. The first zero shows an alert and returns
    /// with rate mode still on and nothing sent; for example, values 3, 4, 0, 5, 2 stop at the
    /// third value.
    /// </summary>
    public void OnClickSubmit()
    {

        var sliders = new List<float>();
        sliders.Add(cuteSliderValue);
        sliders.Add(graceSliderValue);
        sliders.Add(vividSliderValue);
        sliders.Add(simpleSliderValue);
        sliders.Add(glorySliderValue);
        foreach(var slider in sliders)
        {
            if (slider>0)
            {
                continue;
            }
            else
            {
                AlertPanel.Show(Language.GetStr("UI", "Pg_RateDidntChange"), AlertPanel.BTN_OK, null);                
                return;
            }
        }

        // Rate mode is left before the request is sent, and the stored values are kept for
        // SetScore.
        ExitRateMode();

        // The scores sent are the slider values, truncated to int.
        var request = ShowRequest.Score(this.detailData.dressShowId, (int)cuteSliderValue, (int)graceSliderValue, (int)vividSliderValue, (int)simpleSliderValue, (int)glorySliderValue);
        request.ResultEvent.AddListener((bool success, JsonData json) => {
            if (success)
            {
                SetScore();
            }
            else
            {
                // On failure the panel is already out of rate mode and the averages stay as they
                // were.
                AlertPanel.Show(Language.GetStr("UI", "Pg_RepeatScore"), AlertPanel.BTN_OK, null);
            }
        });




    }

    /// <summary>
    /// Folds this player's scores into each average as (previous sum + new score) / (previous count
    /// + 1). For example, cuteRateNum 40, numScored 10 and a slider value of 7 give 47 / 11 = 4.27,
    /// shown as 4.3. It uses the float slider values, while the request sent them truncated to int.
    /// It does not change the sums or numScored.
    /// </summary>
    void SetScore()
    {
        cuteScore = (detailData.cuteRateNum + cuteSliderValue) / (detailData.numScored + 1);
        cuteValueTxt.text = cuteScore.ToString("0.0");
        this.detailData.cuteRate = cuteScore;
        graceScore = (detailData.graceRateNum + graceSliderValue) / (detailData.numScored + 1);
        graceValueTxt.text = graceScore.ToString("0.0");
        this.detailData.graceRate = graceScore;
        vividScore = (detailData.vividRateNum + vividSliderValue) / (detailData.numScored + 1);
        vividValueTxt.text = vividScore.ToString("0.0");
        this.detailData.vividRate = vividScore;
        simpleScore = (detailData.simpleRateNum + simpleSliderValue) / (detailData.numScored + 1);
        simpleValueTxt.text = simpleScore.ToString("0.0");
        this.detailData.simpleRate = simpleScore;
        gloryScore = (detailData.gloryRateNum + glorySliderValue) / (detailData.numScored + 1);
        gloryValueTxt.text = gloryScore.ToString("0.0");
        this.detailData.gloryRate = gloryScore;
    }

    public void OnClickBuyAll()
    {
        AlertPanel.Show(Language.GetStr("UI", "Pi_BuyAllTip"), AlertPanel.BTN_CANCEL_OK, OnAlertPanelCallback);
    }

    /// <summary>
    /// Only YES proceeds. Any other button cancels the purchase.
    /// </summary>
    public void OnAlertPanelCallback(AlertCloseEvent evt)
    {
        if (evt.detail != AlertPanel.YES)
        {
            return;
        }

        // Diamonds are checked first, then gold, and each Check also receives a delegate that
        // closes this panel. Nothing is paid unless both checks pass.
        if(!Session.myUserData.Check(diamondPrice, delegate () { Close(); })) {
            return;
        }

        if (!Session.myUserData.Check(goldPrice, delegate () { Close(); }))
        {
            return;
        }

        // Both prices are paid before unlocking. Dresses already possessed are skipped, so only
        // the missing ones are unlocked.
        PriceUtil.Pay(goldPrice);
        PriceUtil.Pay(diamondPrice);

        var dressManager = ValsaNor.ConfigHelper.GetManager<DressManager>();
        foreach(var dressData in dressDatas)
        {
            if(dressManager.IsDressPossessed(dressData.id))
            {
                continue;
            }
            dressManager.UnlockDress(dressData.id);
        }
        this.listView.Reload();
        RefreshTotalCost();
    }

    /// <summary>
    /// Each slider handler shows the value rounded to a whole number, stores it for Submit and
    /// moves the rate box to that slider's handle.
    /// </summary>
    public void OnCuteSliderChanged(float value)
    {
        cuteValueTxt.text = value.ToString("0");
        this.cuteSliderValue = value;
        ShowRateBox(cuteSlider);
    }
    public void OnGraceSliderChanged(float value)
    {
        graceValueTxt.text = value.ToString("0");
        this.graceSliderValue = value;
        ShowRateBox(graceSlider);
    }
    public void OnVividSliderChanged(float value)
    {
        vividValueTxt.text = value.ToString("0");
        this.vividSliderValue = value;
        ShowRateBox(vividSlider);
    }
    public void OnSimpleSliderChanged(float value)
    {
        simpleValueTxt.text = value.ToString("0");
        this.simpleSliderValue = value;
        ShowRateBox(simpleSlider);
    }
    public void OnGlorySliderChanged(float value)
    {
        gloryValueTxt.text = value.ToString("0");
        this.glorySliderValue = value;
        ShowRateBox(glorySlider);
    }

    /// <summary>
    /// The box is placed 0.5 units above the handle's world position, and its text is rounded to a
    /// whole number.
    /// </summary>
    public void ShowRateBox(Slider slider)
    {
        rateTxt.text = slider.value.ToString("0");
        rateBox.position = slider.handleRect.position + new Vector3(0, 0.5f, 0);
    }

    /// <summary>
    /// Setting a slider's value to 0 can fire its change handler, which writes "0" into the label
    /// and moves the rate box, so the "--" labels are set last to replace that. The fields are also
    /// zeroed explicitly, which matters when a slider was already at 0 and fired nothing.
    /// </summary>
    public void EnterRateMode()
    {
        rateBtn.gameObject.SetActive(false);
        rateBox.gameObject.SetActive(true);
        resetRateBtn.gameObject.SetActive(true);
        submitBtn.gameObject.SetActive(true);

        cuteBackground.gameObject.SetActive(true);
        graceBackground.gameObject.SetActive(true);
        vividBackground.gameObject.SetActive(true);
        simpleBackground.gameObject.SetActive(true);
        gloryBackground.gameObject.SetActive(true);

        cuteSlider.interactable = true;
        graceSlider.interactable= true;
        vividSlider.interactable = true;
        simpleSlider.interactable = true;
        glorySlider.interactable = true;

        cuteSlider.value = 0;
        graceSlider.value = 0;
        vividSlider.value = 0;
        simpleSlider.value = 0;
        glorySlider.value = 0;

        cuteSliderValue = 0;
        graceSliderValue = 0;
        vividSliderValue = 0;
        simpleSliderValue = 0;
        glorySliderValue = 0;

        cuteValueTxt.text = "--";
        graceValueTxt.text = "--";
        vividValueTxt.text = "--";
        simpleValueTxt.text = "--";
        gloryValueTxt.text = "--";
    }

    /// <summary>
    /// Hides the rating controls and locks the sliders, the reverse of EnterRateMode.
    /// </summary>
    public void ExitRateMode()
    {
        rateBtn.gameObject.SetActive(true);
        rateBox.gameObject.SetActive(false);
        resetRateBtn.gameObject.SetActive(false);
        submitBtn.gameObject.SetActive(false);

        cuteBackground.gameObject.SetActive(false);
        graceBackground.gameObject.SetActive(false);
        vividBackground.gameObject.SetActive(false);
        simpleBackground.gameObject.SetActive(false);
        gloryBackground.gameObject.SetActive(false);

        cuteSlider.interactable = false;
        graceSlider.interactable = false;
        vividSlider.interactable = false;
        simpleSlider.interactable = false;
        glorySlider.interactable = false;

        // Unlike EnterRateMode, the stored slider values are kept here (zeroing a slider calls its
        // handler, so they are put back). That way SetScore can use them when the server answers.
        var kept = new[] { cuteSliderValue, graceSliderValue, vividSliderValue, simpleSliderValue, glorySliderValue };
        cuteSlider.value = 0;
        graceSlider.value = 0;
        vividSlider.value = 0;
        simpleSlider.value = 0;
        glorySlider.value = 0;
        cuteSliderValue = kept[0]; graceSliderValue = kept[1]; vividSliderValue = kept[2]; simpleSliderValue = kept[3]; glorySliderValue = kept[4];

        SetRateValue();
    }

    /// <summary>
    /// Colours the praise button from the entry's liked flag, pink for liked and white otherwise,
    /// and shows the like count.
    /// </summary>
    void InitPraise()
    {
        UnityEngine.Debug.LogError(detailData.dressShowData.liked);
        if (detailData.dressShowData.liked)
        {
            Color32 likedColor = new Color32(0xF5, 0x7B, 0xA4, 0xff);
            praiseBtn.GetComponent<Image>().color = likedColor;
        }
        else
        {
            Color32 unlikedColor = new Color32(0xFF, 0xFF, 0xFF, 0xff);
            praiseBtn.GetComponent<Image>().color = unlikedColor;
        }
        praiseTxt.text = detailData.dressShowData.likes.ToString();
    }

    /// <summary>
    /// The button's current colour is read as the liked state. Either direction updates the count,
    /// the flag and the label before sending ShowRequest.Like, and the empty result listener leaves
    /// that local change in place whatever the reply. A colour matching neither value changes
    /// nothing but still plays the sound.
    /// </summary>
    void OnPraiseBtnClick()
    {
        Color32 likedColor = new Color32(0xF5, 0x7B, 0xA4, 0xff);
        Color32 unlikedColor = new Color32(0xFF, 0xFF, 0xFF, 0xff);
        UnityEngine.Debug.LogError(detailData.dressShowId);
        if (praiseBtn.GetComponent<Image>().color == likedColor)
        {
            praiseBtn.GetComponent<Image>().color = unlikedColor;
            detailData.dressShowData.likes--;
            detailData.dressShowData.liked = false;
            praiseTxt.text = detailData.dressShowData.likes.ToString();
            var request = ShowRequest.Like(detailData.dressShowData.id);
            request.ResultEvent.AddListener((bool success, JsonData json) => {
            });
        }
        else if (praiseBtn.GetComponent<Image>().color == unlikedColor)
        {
            praiseBtn.GetComponent<Image>().color = likedColor;
            detailData.dressShowData.likes++;
            detailData.dressShowData.liked = true;
            praiseTxt.text = detailData.dressShowData.likes.ToString();
            var request = ShowRequest.Like(detailData.dressShowData.id);
            request.ResultEvent.AddListener((bool success, JsonData json) => {
            });
        }
        SoundManager.PlayEffect("BtnClip");
    }
}
