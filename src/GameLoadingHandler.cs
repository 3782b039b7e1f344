/*
 * Drives start-up as a chain of asynchronous steps: SDK login, server login, asset-bundle loader
 * setup, download of new bundles, and then loading every config table. Each step either calls the
 * next directly or is finished by a callback. The download and config steps are instead polled
 * from HandleFixedUpdate, which keys off the step field. A failed login or loader setup shows an
 * alert, and closing it restarts from Login. Once configs finish, the handler moves to Garden, and
 * End, run by that switch, fills in player data, managers, sign-in, mail and theme music.
 */
using System;
using System.IO;
using UnityEngine;
using LitJson;
using ValsaNor;
using static ValsaNor.CallBackUtil;

public class GameLoadingHandler : GameHandler
{
    public static readonly string BUNDLE_PATH = ValsaNor.Http.ServerAddress.Root + "/bundles";
    public enum Step
    {
        None,
        Login,
        InitBundle,
        LoadNewBundle,
        LoadConfig,
        CheckFirstPlay,
        InitGalaxy,
        InitCraft,
        Done,
        DoneWait,
    }
    /// <summary>
    /// Only LoadNewBundle and LoadConfig are acted on, by HandleFixedUpdate; other values only
    /// record where the chain is.
    /// </summary>
    Step step;

    LoadingPanel loadingPanel;
    float startTime;
    /// <summary>
    /// Remote byte count read right after Perload; it is the denominator of the progress
    /// percentage.
    /// </summary>
    long newBundleBytesTotal;
    float newBundleProgressStart;

    public override void Begin()
    {
        // Tears down scene and UI objects, stops syncing, and removes timers on the controller's
        // object before anything loads.
        Recycle();
        SyncManager.Stop();
        Timer.Remove(parentController.gameObject);
        //先加载语言包
        TextAsset defaultLanguage = Resources.Load<TextAsset>("XML/Config/default_language_config");
        // The built-in language pack comes from Resources first, so loading text can be localized
        // before any bundle or server data exists.
        Language.Init(defaultLanguage.text);
        Language.currentLanguage = SaveManager.mySaveData.LoadLanguage();


        loadingPanel = LoadingPanel.Create();
        startTime = GameTime.time;

        Login();
    }

    private void Login()
    {
        //登录游戏服务器
        step = Step.Login;
        loadingPanel.loadingTxt.text = Language.GetStr("UI", "AJ_Login");//"登录...";
        // Subscribe before calling Login so a result raised during the call is not missed;
        // OnSDKLogin unsubscribes.
        SDKUtil.GetInstance().SDKLoginResult.AddListener(OnSDKLogin);

        SDKUtil.GetInstance().Login();
        
    }
    private void OnSDKLogin(bool success, string userId)
    {
        SDKUtil.GetInstance().SDKLoginResult.RemoveListener(OnSDKLogin);
        // An empty user id counts as failure even when the SDK reports success.
        if (success && (!StringUtil.Empty(userId)))
        {
            UserRequest.SdkLogin(userId).ResultEvent.AddListener(OnLogin);

        }
        else
        {
            AlertPanel.Show(Language.GetStr("UI", "AJ_Login_Failed"), AlertPanel.BTN_OK, OnAlertClose);
        }
    }

    private void OnLogin(bool success, JsonData json)
    {
        if (success)
        {
            Session.myUserData.praise = JsonUtil.ToInt(json, "p");

            FriendManager.maxFriends = JsonUtil.ToInt(json, "b");

            //保存服务器id和唯一号
            long sn = JsonUtil.ToLong(json, "i");
            string serverId = JsonUtil.ToString(json, "o");
            SaveData data = SaveManager.mySaveData;
            // Serial number and server id are written only when none is saved yet, so an existing
            // local identity is kept.
            if (data.LoadSerialNumber() == 0)
            {
                data.SaveSerialNumber(sn);
            }
            if (StringUtil.Empty(data.LoadID()))
            {
                data.SaveID(serverId);
            }

            InitAssetBundleManager();
        }
        else
        {
            AlertPanel.Show(Language.GetStr("UI", "AJ_Login_Failed"), AlertPanel.BTN_OK, OnAlertClose);
        }
    }

    private void OnAlertClose(AlertCloseEvent evt)
    {
        // Retrying restarts the whole chain from the SDK login.
        Login();
    }

    private void InitAssetBundleManager()
    {
        Debuger.Log("Platform : " + AssetBundleUtility.GetPlatformFolderForAssetBundles());
        step = Step.InitBundle;
        loadingPanel.loadingTxt.text = Language.GetStr("UI", "AJ_Title");
        string localPath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "AssetBundle");

        var loader = AssetBundleManager.InitLoader(localPath, BUNDLE_PATH);

        // An already-initialized loader proceeds at once; otherwise the chain resumes from
        // InitEvent.
        if (loader.initialized)
        {
            LoadNewBundleFiles();
        }
        else
        {
            loader.InitEvent.AddListener(OnAssetBundleLoaderInit);
        }
    }
    private void OnAssetBundleLoaderInit(bool success, string error)
    {
        Debuger.Log("OnAssetBundleLoaderInit " + success);
        AssetBundleManager.GetLoadQueue().InitEvent.RemoveListener(OnAssetBundleLoaderInit);
        // On failure, the same alert as a failed login is shown, and closing it retries from Login.
        if (success)
        {
            LoadNewBundleFiles();
        }
        else
        {
            AlertPanel.Show(Language.GetStr("UI", "AJ_Login_Failed"), AlertPanel.BTN_OK, OnAlertClose);
        }

    }
    private void LoadNewBundleFiles()
    {
        step = Step.LoadNewBundle;
        AssetBundleManager.GetLoadQueue().Perload(null);
        // When nothing needs downloading, the chain goes straight to config loading; otherwise
        // HandleFixedUpdate polls the queue. This keeps newBundleBytesTotal non-zero whenever the
        // progress division runs.
        newBundleBytesTotal = AssetBundleManager.GetLoadQueue().bytesLeft;
        Debuger.LogError(newBundleBytesTotal);
        if (newBundleBytesTotal == 0)
        {
            LoadConfig();
        }
    }
    private void LoadConfig()
    {
        //开始
        step = Step.LoadConfig;
        loadingPanel.loadingTxt.text = Language.GetStr("UI", "AJ_Config");

        //加载游戏配置
        ConfigLoadHelper.LoadLanguage("language_config");
        ConfigLoadHelper.Load<AbilityManager, AbilityData>("ability_config");
        ConfigLoadHelper.Load<AchieveManager, AchieveData>("achieve_config");
        ConfigLoadHelper.Load<AwardConfigManager, AwardConfigData>("award_config");
        ConfigLoadHelper.Load<CostManager, CostData>("cost_config");
        ConfigLoadHelper.Load<DressManager, DressData>("dressroom_config");
        ConfigLoadHelper.Load<FlowerManager, FlowerData>("flower_config");
        ConfigLoadHelper.Load<LotteryConfigManager, LotteryConfigData>("lottery_config");
        ConfigLoadHelper.Load<MinigameConfigManager, MinigameConfigData>("minigame_config");
        ConfigLoadHelper.Load<OfflineManager, OfflineData>("offline_config");
        ConfigLoadHelper.Load<PackManager, PackData>("pack_config");
        ConfigLoadHelper.Load<PartyManager, PartyData>("plaza_room_config");
        ConfigLoadHelper.Load<SignInManager, SignInData>("signin_config");
        ConfigLoadHelper.Load<SkillManager, SkillData>("skill_config");
        ConfigLoadHelper.Load<VisitConfigManager, VisitConfigData>("visit_config");
        ConfigLoadHelper.Load<IAPManager, IAPData>("iap_config");
    }
    /// <summary>
    /// SetState calls End on this handler before the Garden handler begins.
    /// </summary>
    private void LoadComplete()
    {
        SyncManager.Begin();
        parentController.SetState(GameController.GameState.Garden);
    }

    public override void HandleFixedUpdate()
    {
        if (step == Step.LoadNewBundle)
        {
            int decimals = 2;//精确到小数点后两位
            long bytesleft = AssetBundleManager.GetLoadQueue().bytesLeft;

            // Example: 10485760 bytes total with 2621440 left gives totalMB 10, currentMB 2.5,
            // receivedMB 7.5 and progress 75. The result replaces the %NUM% placeholder.
            float currentMB = (bytesleft * 1f) / (1024 * 1024);
            float totalMB = NumberUtil.Round((newBundleBytesTotal * 1f) / (1024 * 1024), decimals);
            float receivedMB = NumberUtil.Round(totalMB - currentMB, decimals);
            float progress = NumberUtil.Round(receivedMB / totalMB * 100, decimals);
            loadingPanel.loadingTxt.text = Language.GetStr("UI", "AJ_Progress").Replace("%NUM%", progress.ToString());

            // Completion is judged by isLoadingRemote, not by bytesLeft reaching zero.
            if (!AssetBundleManager.GetLoadQueue().isLoadingRemote)
            {
                LoadConfig();
            }
        }
        else if (step == Step.LoadConfig)
        {
            // Config loads started in LoadConfig are polled until none is pending.
            if (!ConfigLoadHelper.IsLoading())
            {
                LoadComplete();
            }
        }
    }

    public override void End()
    {
        // Runs during the switch to Garden, after configs have loaded, so the managers populated
        // here can read them.
        loadingPanel.Close();

        PlayerData playerData = PlayerManager.GetInstance().playerData;
        playerData.id = Session.myUserId.ToString();
        playerData.nickname = Session.myUserData.nick;
        ControlManager.Reload();
        ConfigHelper.GetManager<FlowerManager>().LoadMyFlowers();

        // Language is re-read from the save here, after the bundled language config has been
        // loaded.
        Language.currentLanguage = SaveManager.mySaveData.LoadLanguage();

        ConfigHelper.GetManager<AchieveManager>().Load();


        StringFilter.Initialize();

        // Registers ControlManager.RewardCoin on the controller's object; Begin's Timer.Remove
        // clears it if loading runs again.
        Timer.Add(parentController.gameObject, ControlManager.RewardCoin, 2);

        SignInPanel.Create(SaveManager.mySaveData.LoadSignTime());

        MailManager.GetInstance().Request();
        ThemeSoundManager.GetInstance().Play();
    }

    /// <summary>
    /// 回收场景中一切
    /// </summary>
    void Recycle()
    {
        // Popup panels are closed through their own Close; other children are destroyed. Destroy
        // takes effect at the end of the frame, so destroyed children do not shrink childCount
        // while the loop runs.
        for (int i = 0; i < MainCanvas.GetBottom().childCount; i++)
        {
            PopUpPanel popup = MainCanvas.GetBottom().GetChild(i).GetComponent<PopUpPanel>();
            if (popup != null)
            {
                popup.Close();
            }
            else
            {
                GameObject.Destroy(MainCanvas.GetBottom().GetChild(i).gameObject);
            }
        }
        for (int i = 0; i < MainCanvas.GetMiddle().childCount; i++)
        {
            PopUpPanel popup = MainCanvas.GetMiddle().GetChild(i).GetComponent<PopUpPanel>();
            if (popup != null)
            {
                popup.Close();
            }
            else
            {
                GameObject.Destroy(MainCanvas.GetMiddle().GetChild(i).gameObject);
            }
        }
        // Everything under the game container is destroyed outright.
        for (int i = 0; i < GameContainer.GetContainer().childCount; i++)
        {
            GameObject.Destroy(GameContainer.GetContainer().GetChild(i).gameObject);
        }

    }

}
