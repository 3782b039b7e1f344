/*
 * Main settings popup. Awake wires every button and records the on/off images for music and sound
 * effects; Start syncs those images and the language tab with the current SoundManager and
 * Language state, then fills all labels through UpdateText. Other buttons open the feedback,
 * credits, ID change, backup and bind panels, share, or ask for confirmation before resetting the
 * save or logging out. A language change rewrites the labels and saves the choice through
 * SaveManager. Confirm closes the panel and strips every button listener.
 */
using System.Collections.Generic;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : PopUpPanel
{//设置界面
    public Text usertitle;
    public Text change;
    public Text backup;
    public Text reset;
    public Text audiotitle;
    public Text music;
    public Text audiotext;
    public Text confirm;
    public Text language;
    public Text supporttitle;
    public Text report;
    public Text share;
    public Text credits;

    public Text musicon;
    public Text musicoff;
    public Text audioon;
    public Text audiooff;

    public Text idTxt;
    public Text bindTxt;
    public Text logoutTxt;

    public Button MusicBtn;
    public Button AudioBtn;
    public NavTab languageTabs;
    public Button ReportBtn;
    public Button ShareBtn;
    public Button CreditsBtn;

    public Button ChangeBtn;
    public Button BackupBtn;
    public Button ResetBtn;
    public Button ConfirmBtn;
    public Button bindBtn;
    public Button logoutBtn;

    public Image musiconimg;
    public Image musicoffimg;
    public Image audioonimg;
    public Image audiooffimg;

    /// <summary>
    /// Index 0 holds the "on" image and index 1 the "off" image, as added in Awake; both toggles
    /// rely on that order.
    /// </summary>
    List<GameObject> musiclist = new List<GameObject>();
    List<GameObject> audiolist = new List<GameObject>();
    static AlertPanel.AlertPanelCloseDelegate ft;
    static AlertPanel.AlertPanelCloseDelegate fu;

    private void Awake()
    {
        MusicBtn.onClick.AddListener(OnMusicClick);
        AudioBtn.onClick.AddListener(OnAudioClick);
        ReportBtn.onClick.AddListener(OnReportClick);
        ShareBtn.onClick.AddListener(OnShareClick);
        CreditsBtn.onClick.AddListener(OnCreditsClick);
        ChangeBtn.onClick.AddListener(OnChangeClick);
        BackupBtn.onClick.AddListener(OnBackupClick);
        ConfirmBtn.onClick.AddListener(OnConfirmClick);
        ResetBtn.onClick.AddListener(OnResetClick);
        bindBtn.onClick.AddListener(OnBindClick);
        logoutBtn.onClick.AddListener(OnLogoutClick);

        musiclist.Add(this.musiconimg.gameObject);
        musiclist.Add(this.musicoffimg.gameObject);

        audiolist.Add(this.audioonimg.gameObject);
        audiolist.Add(this.audiooffimg.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Mute state is read from the SoundManager sources, so the toggles start out showing what
        // is in effect.
        SetMusicMute(SoundManager.GetInstatnce().bgSound.mute);
        SetAudioMute(SoundManager.GetInstatnce().effectSound.mute);

        // Selects the tab whose position in ConfigWord.languages matches the current language; if
        // none matches, the tab index stays as it was.
        for(int i=0;i<ConfigWord.languages.Length ;i++){
            if (Language.currentLanguage == ConfigWord.languages[i])
            {
                languageTabs.navTabIndex = i;
                break;
            }
        }

        // The listener is attached only after the initial tab index has been set.
        languageTabs.NavTabChanged.AddListener(OnLanguageChanged);
        UpdateText();
    }

    public static SettingPanel Create()
    {
        return PopUpManager.AddPopUp<SettingPanel>("Prefab/UI/Setting/SettingPanel", null);
    }

    /// <summary>
    /// Opens a new settings popup through Create rather than acting on this instance.
    /// </summary>
    public void OnButtonSettingsClick()
    {
        SettingPanel.Create();
    }

    public void OnConfirmClick()
    {
        // Closes before stripping the listeners added in Awake.
        Close();
        SoundManager.PlayEffect("CloseClip");

        MusicBtn.onClick.RemoveAllListeners();
        AudioBtn.onClick.RemoveAllListeners();
        ReportBtn.onClick.RemoveAllListeners();
        ShareBtn.onClick.RemoveAllListeners();
        CreditsBtn.onClick.RemoveAllListeners();
        ChangeBtn.onClick.RemoveAllListeners();
        BackupBtn.onClick.RemoveAllListeners();
        ConfirmBtn.onClick.RemoveAllListeners();
        ResetBtn.onClick.RemoveAllListeners();
        bindBtn.onClick.RemoveAllListeners();
        logoutBtn.onClick.RemoveAllListeners();
    }

    public void OnMusicClick()
    {
        // Passing whether the "on" image is visible flips the state: a visible "on" image means
        // music is playing, so it becomes muted, and the reverse.
        SetMusicMute(musiclist[0].activeSelf);
        SoundManager.PlayEffect("BtnClip");
    }

    void SetMusicMute(bool value)
    {
        // Shows exactly one of the two images and applies the same value to the background music
        // source.
        musiclist[0].SetActive(!value);
        musiclist[1].SetActive(value);
        SoundManager.GetInstatnce().bgSound.mute = value;
    }

    public void OnAudioClick()
    {
        // Same toggle as music, applied to the effects source.
        SetAudioMute(audiolist[0].activeSelf);
        SoundManager.PlayEffect("BtnClip");
    }

    void SetAudioMute(bool value)
    {
        audiolist[0].SetActive(!value);
        audiolist[1].SetActive(value);
        SoundManager.GetInstatnce().effectSound.mute = value;
    }

    void OnLanguageChanged(int index)
    {
        // Tab 0 is English, 1 Simplified Chinese and 2 Traditional Chinese, matching the title
        // order built in UpdateText; any other index leaves the language and labels unchanged but
        // still saves and plays the sound.
        if (index == 0)
        {
            Language.currentLanguage = SystemLanguage.English;
            UpdateText();
        }
        if (index == 1)
        {
            Language.currentLanguage = SystemLanguage.ChineseSimplified;
            UpdateText();
        }
        if(index == 2)
        {
            Language.currentLanguage = SystemLanguage.ChineseTraditional;
            UpdateText();
        }
        SaveManager.mySaveData.SaveLanguage(Language.currentLanguage);
        SoundManager.PlayEffect("BtnClip");
    }

    void UpdateText()
    {

        usertitle.text = Language.GetStr("UI", "L_UserTit");
        change.text = Language.GetStr("UI", "L_ChangeLab");
        backup.text = Language.GetStr("UI", "Ld_Title");
        reset.text = Language.GetStr("UI", "L_ResetLab0");
        audiotitle.text = Language.GetStr("UI", "L_AudioTit");
        music.text = Language.GetStr("UI", "L_MusicLab");
        audiotext.text = Language.GetStr("UI", "L_AudioLab");
        confirm.text = Language.GetStr("UI", "L_ConfirmLab");
        language.text = Language.GetStr("UI", "L_LanguageTit");
        supporttitle.text = Language.GetStr("UI", "L_SupportTit");
        report.text = Language.GetStr("UI", "L_ReportLab");
        share.text = Language.GetStr("UI", "L_ShareLab");
        credits.text = Language.GetStr("UI", "L_CreditsLab");

        musicon.text = Language.GetStr("UI", "L_On");
        musicoff.text = Language.GetStr("UI", "L_Off");
        audioon.text = Language.GetStr("UI", "L_On");
        audiooff.text = Language.GetStr("UI", "L_Off");

        // The bind label reflects whether the session user already has a mobile number.
        if(StringUtil.Empty(Session.myUserData.mobile))
        {
            bindTxt.text = Language.GetStr("UI", "L_Bind");
        }
        else
        {
            bindTxt.text = Language.GetStr("UI", "L_Bound");
        }
        idTxt.text = SaveManager.mySaveData.LoadID();
        logoutTxt.text = Language.GetStr("UI", "L_LogoutLab");

        // Titles are rebuilt on each call so the tab names follow the newly chosen language.
        string[] titles = new string[3];
        titles[0] = Language.GetStr("UI", "L_EnglishLab");
        titles[1] = Language.GetStr("UI", "L_SimChiLab");
        titles[2] = Language.GetStr("UI", "L_TraChiLab");

        languageTabs.SetTitles(titles);
    }

    public void OnReportClick()
    {
        FeedbackPanel.Create();
        SoundManager.PlayEffect("BtnClip");
    }

    public void OnShareClick()
    {
        // Shares the localized "ShareTit" title and "ShareContent" text through ShareManager.
        ShareManager.GetInstance().Share(Language.GetStr("Common", "ShareTit"), Language.GetStr("Common", "ShareContent"));
        SoundManager.PlayEffect("BtnClip");
    }

    public void OnCreditsClick()
    {
        CreditsPanel.Create();
        SoundManager.PlayEffect("BtnClip");
    }

    public void OnChangeClick()
    {
        ChangeIDPanel.Create();
        SoundManager.PlayEffect("BtnClip");
    }

    public void OnBackupClick()
    {
        BackupPanel.Create();
        SoundManager.PlayEffect("BtnClip");
    }

    public void OnResetClick()
    {
        AlertPanel.Show(Language.GetStr("UI", "L_ResetLab1"), AlertPanel.STYLE_TWO_BUTTON, (evt) => {
            // Reset and reload run only when the alert reports YES; any other choice leaves
            // the save unchanged.
            if(evt.detail == AlertPanel.YES)
            {
                // The save is changed before the state switches to Loading, so the reload works
                // from it.
                SaveManager.mySaveData.NewVersion();
                GameController.instance.SetState(GameController.GameState.Loading);
            }
        });

        SoundManager.PlayEffect("BubbleClip");
    }

    public void OnLogoutClick()
    {
        SoundManager.PlayEffect("BtnClip");

        // Logout runs only when the alert reports YES.
        AlertPanel.Show(Language.GetStr("UI", "L_Logout"), AlertPanel.STYLE_TWO_BUTTON, (evt) => {
            if (evt.detail == AlertPanel.YES)
            {
                SDKUtil.GetInstance().Logout();
            }
        });
    }

    /// <summary>
    /// Unlike the other openers this plays no sound; BindPanel plays its own sound when it closes.
    /// </summary>
    public void OnBindClick()
    {
        BindPanel.Create();
    }
}
