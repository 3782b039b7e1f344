/*
 * Keeps the player's save in step with the server. Begin creates the component, registers OnTick
 * with Timer on its GameObject and sets the step to CheckExist; Stop removes that timer. The first
 * tick asks the server for its copy, and OnLoadMe either offers to restore a newer server save or
 * moves straight to the Sync step. In Sync each tick saves at most once per syncInterval and asks
 * for pending purchase rewards at a growing interval.
 */
using ValsaNor;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

public class SyncManager : MonoBehaviour
{
    static SyncManager instance;
    static UnityAction<bool, JsonData> hl;

    /// <summary>
    /// CheckExist sends the load, CheckWait waits for it, CheckConfirm waits for the restore
    /// dialog, and Sync runs saving; ticks in Idle, CheckWait or CheckConfirm do nothing.
    /// </summary>
    public enum Step
    {
        Idle,
        CheckExist,
        CheckWait,
        CheckConfirm,
        Sync
    }

    /// <summary>
    /// Measured in GameTime.time units, like lastSyncTime.
    /// </summary>
    float syncInterval = 60;
    float lastSyncTime;

    /// <summary>
    /// Grows fivefold after each check, 30, 150, 750 and so on; CheckPay(true) sets it back to 1.
    /// </summary>
    float payCheckInterval = 30;
    float lastPayCheckTime;

    Step step;

    public bool isSync()
    {
        return step == Step.Sync;
    }

    void OnTick()
    {
        switch (step)
        {
            case Step.CheckExist:
                // The step moves on before the request, so later ticks do not send a second LoadMe
                // while it is pending.
                step = Step.CheckWait;
                UserRequest.LoadMe().ResultEvent.AddListener(OnLoadMe);
                break;
            case Step.Sync:
                if (GameTime.time - lastSyncTime > syncInterval)
                {
                    lastSyncTime = GameTime.time;
                    UserRequest.Save();
                }
                if (GameTime.time - lastPayCheckTime > payCheckInterval)
                {
                    lastPayCheckTime = GameTime.time;
                    // Example: with the interval at 30 a check runs and the next waits 150.
                    payCheckInterval *= 5;
                    CheckPay();
                }
                break;
        }
    }

    void OnLoadMe(bool success, JsonData json)
    {
        if (success)
        {
            string saveXml = JsonUtil.ToString(json, "l");
            int praise = JsonUtil.ToInt(json, "p");
            //compare version
            int currentLevel = Session.gardenLevel;
            // Current level and version are read before the server save is loaded, since the
            // reloads below replace what ControlManager reports.
            int currentVersion = SaveManager.mySaveData.LoadVersion();
            SaveData data = new SaveData(saveXml);
            // The server save is made current only long enough to read its level; clearing it and
            // reloading restores the live data.
            SaveManager.currentSaveData = data;
            ControlManager.Reload();
            int nextLevel = ControlManager.GetGardenData().GetLevel();
            int nextVersion = data.LoadVersion();
            SaveManager.currentSaveData = null;
            ControlManager.Reload();

            // Version decides first and level breaks a tie: local 3 and level 5 against server 3
            // and level 7 prompts, while server version 2 never prompts, whatever its level.
            if (nextVersion > currentVersion || (nextVersion == currentVersion && nextLevel > currentLevel))
            {
                AlertPanel.Show(Language.GetStr("Common", "RecoverConfig").Replace(Language.replaceLabel, nextLevel.ToString())
                    , AlertPanel.STYLE_TWO_BUTTON, delegate (AlertCloseEvent evt)
                    {
                        if (evt.detail == AlertPanel.YES)
                        {
                            // Yes replaces the local save, copies praise and restarts from Splash.
                            SaveManager.mySaveData.Init(saveXml);
                            //praise need set
                            Session.myUserData.praise = praise;
                            GameController.instance.SetState(GameController.GameState.Splash);
                        }
                        else //now cancel
                        {
                            // No sets the local version to the server's plus one so the next
                            // comparison favours the local save, then enters Sync; lowering
                            // lastSyncTime by syncInterval makes the next tick upload at once.
                            SaveManager.mySaveData.SaveVersion(nextVersion + 1);
                            StartSync();
                            lastSyncTime -= syncInterval;
                        }
                    });
                // Set after the dialog opens, so ticks stay idle until the player answers.
                step = Step.CheckConfirm;
            }
            else
            {
                StartSync();
            }
        }
        else if (JsonUtil.ContainKey(json, "error"))  //no user data
        {
            int error = JsonUtil.ToInt(json, "error");
            switch (error)
            {
                // 1009 is the only handled error, going straight to Sync; any other error leaves
                // the step at CheckWait, so no further check runs.
                case 1009:
                    StartSync();
                    break;
            }
        }
        else
        {
            // A failure without an error key goes back to CheckExist, so the next tick sends the
            // load again.
            step = Step.CheckExist;
        }
    }

    void StartSync()
    {
        Debuger.LogError("Start Sync");
        step = Step.Sync;
        // Both clocks start now, so the first save and pay check each wait a full interval.
        lastPayCheckTime = lastSyncTime = GameTime.time;
        // Role info is sent to the SDK only when the garden level is above 0.
        if (Session.gardenLevel > 0)
        {
            SDKUtil.GetInstance().SetRoleInfo(SDKUtil.ROLE_ENTER_SEVER);
        }
    }

    public void CheckPay(bool resetInterval = false)
    {
        // With resetInterval the method only reschedules: the next pay check runs about 1 unit
        // later and no request is sent now.
        if (resetInterval)
        {
            lastPayCheckTime = GameTime.time;
            payCheckInterval = 1;
        }
        else
        {
            PayRequest.Reward().ResultEvent.AddListener(
                delegate (bool success, JsonData json)
                {
                    if (success && JsonUtil.ContainKey(json, "reward"))
                    {
                        string data = JsonUtil.ToString(json, "reward");
                        // The reward string is split on a comma, like "pack,id"; only the "pack"
                        // type buys that pack and plays a sound, other types are ignored.
                        string[] split = StringUtil.Split(data, ',');
                        string dataType = split[0];
                        string dataValue = split[1];
                        if (dataType.Equals("pack"))
                        {
                            ControlData d = ConfigHelper.GetManager<PackManager>().GetData(dataValue);
                            ControlManager.Buy(d);
                            SoundManager.PlayEffect("SkillClip", 1f);
                        }
                    }
                }
            );
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public static SyncManager GetInstance()
    {
        if (instance == null)
        {
            // Built on first use; OnDestroy clears the field, so a later call builds a new object.
            instance = new GameObject("SyncManager").AddComponent<SyncManager>();
        }
        return instance;
    }

    public static void Begin()
    {
        GetInstance();
        Timer.Add(instance.gameObject, instance.OnTick, 3);
        instance.step = Step.CheckExist;
    }

    public static void Stop()
    {
        if (instance != null)
        {
            // Only the timer is removed; step and instance stay as they are, and Begin re-adds the
            // timer and restarts at CheckExist.
            Timer.Remove(instance.gameObject);
        }
    }
}
