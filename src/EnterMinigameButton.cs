/*
 * Gates entry to the minigames behind a cooldown that is stored per user in player prefs as the
 * last play time. Show works out the seconds left from that stored time, sets the button's
 * interactable state and animation, and hooks the click listener that Close removes. FixedUpdate
 * keeps the button on the garden player's anchor and counts the timer down. A click during the
 * cooldown opens a panel that can shorten the wait through ReduceCD. Otherwise the click rebuilds
 * the shared list of available minigame types and either starts the minigame state directly or
 * goes through the tutorials and the chooser.
 */
using ValsaNor;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnterMinigameButton : PopUpPanel
{
    /// <summary>
    /// Set in Show and cleared in OnDestroy; ReduceCD uses it to correct the timer of a button that
    /// is on screen.
    /// </summary>
    public static EnterMinigameButton instance;

    public RectTransform rectTrans;
    public Button button;
    public Text text;

    public bool isCd;
    /// <summary>
    /// Static, so reopening the button keeps it disabled after the cooldown panel has been used
    /// once; FixedUpdate clears it when the wait ends.
    /// </summary>
    public static bool isCdPanelUsed;
    public float cdTimer;
    [NonSerialized]
    public float cdDuration = 300;


    public override void Show()
    {
        base.Show();
        instance = this;

        // Remaining wait is the duration minus the gap GameTime reports between now and the last
        // play. For example, a gap of 120 gives 180 seconds left. A gap of a day (no stored time)
        // makes it negative, so there is no cooldown.
        cdTimer = cdDuration - GameTime.DateTimeDeleta2Sec(System.DateTime.Now, GetLastPlayMiniGameTime());
        isCd = cdTimer > 0;
        if (isCd)
        {
            // During a cooldown the button is only clickable if the cooldown panel has not been
            // used yet.
            if (isCdPanelUsed)
                button.interactable = false;
            else
                button.interactable = true;

            // Plays the state on animator layer 1 from its start.
            button.GetComponent<Animator>().Play("ReadyToCd", 1, 0);
        }
        else
        {
            button.interactable = true;
            button.GetComponent<Animator>().Play("Ready", 1, 0);
        }

        RefreshText();
        // Must be balanced by Close, which removes the same listener.
        button.onClick.AddListener(OnClickMinigame);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public override void Close()
    {
        base.Close();
        button.onClick.RemoveListener(OnClickMinigame);
    }

    static string GetKey()
    {
        // The key includes the user id, so each account on the device keeps its own cooldown.
        return "minigame_" + Session.myUserId;
    }
    public static DateTime GetLastPlayMiniGameTime()
    {
        var key = GetKey();
        if (PlayerPrefsManager.HasKey(key))
        {
            return StringUtil.ToDateTime(PlayerPrefsManager.GetString(key));
        }
        else
        {
            // With nothing stored, a time one day back makes the 300-second cooldown already over.
            return System.DateTime.Now.AddDays(-1);
        }
    }

    public static void ResetCD()
    {
        // Stores now as the last play time, which restarts the full cooldown.
        PlayerPrefsManager.Set(GetKey(), System.DateTime.Now.ToDateTimeString());
    }

    public static void ReduceCD(float seconds)
    {
        var lastTime = GetLastPlayMiniGameTime();
        // Moving the last play time back shortens the wait by the same amount; with 180 seconds
        // left, ReduceCD(60) leaves 120.
        var newLastTime = lastTime.AddSeconds(-seconds);
        PlayerPrefsManager.Set(GetKey(), newLastTime.ToDateTimeString());

        if (instance != null)
        {
            // Only the timer is recomputed; isCd stays as it was, and FixedUpdate ends the
            // cooldown once the timer reaches zero.
            instance.cdTimer = instance.cdDuration - GameTime.DateTimeDeleta2Sec(System.DateTime.Now, newLastTime);
        }
    }
    void FixedUpdate()
    {
        if (Garden.instance != null)
        {
            rectTrans.position = Garden.instance.player.gardenMessageAnchor.position;
            // After snapping to the world anchor, the anchored position is nudged by 20 right and
            // 45 down.
            rectTrans.anchoredPosition += new Vector2(20, -45);
        }

        if (!isCd)
            return;

        cdTimer -= Time.deltaTime;
        if (cdTimer <= 0)
        {
            isCd = false;

            // Lets the cooldown panel be offered again in the next cooldown.
            isCdPanelUsed = false;

            button.interactable = true;
            button.GetComponent<Animator>().Play("CdToReady", 1, 0);
        }
        RefreshText();
    }
    void OnClickMinigame()
    {
        SoundManager.PlayEffect("BubbleClip");

        if (isCd)
        {
            // The panel reports the seconds it cuts through onUseCool.
            var panel = CoolMinigamePanel.Create();
            panel.onUseCool = OnUseCool;
            panel.Show();
        }
        else
        {
            // Refills the static list that the count test below reads.
            CheckAvailableMiniGame();

            // When only the default FindMatch type is unlocked, there is no choice to make, so the
            // game state switches straight to the minigame.
            if (ChooseMinigamePanel.availableMinigameTypes.Count <= 1)
            {
                GameController.instance.SetState(GameController.GameState.Minigame);
            }
            else
            {
                OnEnterMiniGame(Session.gardenLevel);
            }
        }
    }
    void OnEnterMiniGame(int lv)
    {
        // Checks run in this order, and the first reached level whose tutorial is unfinished runs
        // that tutorial instead of opening the chooser.
        if(lv >= TutoManager.rememberOrderMiniGameTutoLv && !TutoRememberOrderPanel.CheckFinished())
        {
            TutoManager.instance.RemenberOrderTuto();
            return;
        }
        else if (lv >= TutoManager.findDifferenceMiniGameTutoLv && !TutoFindDifferencePanel.CheckFinished())
        {
            TutoManager.instance.FindDiffrenceTuto();
            return;
        }
        else if (lv >= TutoManager.findMissingMiniGameTutoLv && !TutoRememberLostPanel.CheckFinished())
        {
            TutoManager.instance.RememberLostTuto();
            return;
        }

        var panel = ChooseMinigamePanel.Create();
        panel.Show();
    }
    private void CheckAvailableMiniGame()
    {
        // Cleared on every click, so the list follows the current garden level and flower count.
        ChooseMinigamePanel.availableMinigameTypes.Clear();

        //默认开启的玩法：找花配对
        ChooseMinigamePanel.availableMinigameTypes.Add(MinigameType.FindMatch);

        int lv = Session.gardenLevel;
        if(lv >= TutoManager.rememberOrderMiniGameTutoLv)
        {
            ChooseMinigamePanel.availableMinigameTypes.Add(MinigameType.RememberOrder);
        }

        if (lv >= TutoManager.findDifferenceMiniGameTutoLv)
        {
            var ownedFlowers = ConfigHelper.GetManager<FlowerManager>().GetOwnedIds();
            // FindDifferent needs the level and also at least two owned flowers.
            if (ownedFlowers.Count >= 2)
            {
                ChooseMinigamePanel.availableMinigameTypes.Add(MinigameType.FindDifferent);
            }
        }

        if (lv >= TutoManager.findMissingMiniGameTutoLv)
        {
            ChooseMinigamePanel.availableMinigameTypes.Add(MinigameType.FindMissing);
        }
    }
    void RefreshText()
    {
        if (isCd)
        {
            // Rounds up, so 0.2 seconds left still shows 1 rather than 0.
            text.text = Mathf.CeilToInt(cdTimer).ToString();
        }
        else
        {
            text.text = string.Empty;
        }
    }
    /// <summary>
    /// Cuts the wait through ReduceCD, so the stored time and the local timer move together.
    /// </summary>
    void OnUseCool(float time)
    {
        ReduceCD(time);
        // Disables the button at once, so the cooldown panel can be used only once per cooldown.
        isCdPanelUsed = true;
        button.interactable = false;
    }
    public static EnterMinigameButton Create()
    {
        // Creates the button under the bottom layer of the main canvas.
        return ResourceManager.Instantiate<EnterMinigameButton>("Prefab/UI/Minigame", "EnterMinigameButton", MainCanvas.GetBottom());
    }
}
