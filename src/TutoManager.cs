/*
 * Drives the game's tutorial prompts. Each public entry point asks each step's prompt panel,
 * through CheckFinished, whether that step is done, and opens the first unfinished one. A clicked
 * or closed prompt performs the real UI action it points at and then opens the next step. The
 * first-time chain goes from avatar choice and nickname through a guided FindMatch minigame,
 * flower management and two garden unlocks to a coin and diamond tip; shorter chains cover friend
 * visits, the dress show and dress room, the party, makeup and three minigames. Steps link through
 * panel Closed/Shown events, minigame manager callbacks and direct calls, so later steps rely on
 * panels opened earlier still being reachable through their static instance fields. One shared
 * instance keeps the garden, the opened control, dress show and dress room panels, and a
 * first-operator flag across steps.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no Unity component state of its own; it is a plain object reached through the lazily
/// created instance property, and its fields carry references between prompt steps that run at
/// different times.
/// </summary>
public class TutoManager
{
    /// <summary>
    /// Level thresholds named after the tutorial chains; noobTutoLv keeps the int default of 0 and
    /// the others are set inline. As public mutable statics they can be reassigned at runtime.
    /// </summary>
    public static int noobTutoLv;
    public static int visitTutoLv = 8;
    public static int dressRoomTutoLv = 13;
    public static int rememberOrderMiniGameTutoLv = 18;
    public static int dressShowTutoLv = 21;
    public static int findDifferenceMiniGameTutoLv = 22;
    public static int partyTutoLv = 28;
    public static int findMissingMiniGameTutoLv = 31;
    public static int tryMakeupTutoLv = 39;

    /// <summary>
    /// Set by NoobTuto and read later by OnAvatarCallback to show and dress the player, so NoobTuto
    /// must run before the avatar callback fires.
    /// </summary>
    private Garden garden;
    /// <summary>
    /// Set either by NoobTuto's resume branches or by the choose-control prompt's click;
    /// ShowChooseUnlockPanel does nothing while it is still null.
    /// </summary>
    private ControlPanel controlPanel;
    /// <summary>
    /// Set only when the dress show prompt is clicked in this session; the dress share step closes
    /// it if present.
    /// </summary>
    private DressShowPanel dressShowPanel;
    private DressRoomPanel dressRoomPanel;

    /// <summary>
    /// Starts true and is cleared after the first flower operator gets its prompt. Nothing here
    /// sets it back, so the choose-pot prompt appears at most once per instance, however many
    /// operators are created afterwards.
    /// </summary>
    private bool waitingForFirstOperator = true;

    private static TutoManager _instance;

    /// <summary>
    /// Creates the shared instance on first access and returns that same object on later calls, so
    /// field state persists across all entry points.
    /// </summary>
    public static TutoManager instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new TutoManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Resumes the first-time tutorial at the first unfinished step, checked in a fixed order. For
    /// example, with an avatar saved, a nickname set and the play-game step finished but the
    /// start-minigame step not, only ShowStartMiniGamePanel runs, and it shows nothing unless a
    /// FindMatch minigame panel is already open. Once every step is finished, no branch matches and
    /// nothing happens.
    /// </summary>
    public void NoobTuto(Garden garden, MainPanel mainPanel)
    {
        this.garden = garden;

        // A null avatar means the character has never been chosen, so the run starts from the very
        // first step.
        var avatarData = SaveManager.mySaveData.LoadAvatarData();
        if(avatarData == null)
        {
            // The player and minigame entry are hidden until an avatar exists; OnAvatarCallback
            // and ShowPlayGamePanel turn them back on.
            garden.player.gameObject.SetActive(false);
            mainPanel.enterMinigameButton.gameObject.SetActive(false);
            var panel = TutoChooseCharactersPanel.Create(OnAvatarCallback);
            panel.confirmTxt.text = Language.GetStr("Common", "Confirm");
            panel.alreadyRigisteredTxt.text = Language.GetStr("UI", "N_FormerPlayerButtonText");
            panel.confirm.onClick.AddListener(() => { SoundManager.PlayEffect("BtnClip", 1); });
            panel.alreadyRigistered.onClick.AddListener(() => { SoundManager.PlayEffect("BtnClip", 1); });

            // Each tab button gets only a click sound; the lambda does not use i, so capturing the
            // loop variable has no effect.
            for (int i = 0; i < panel.navTab.tabBtns.Length; i++)
            {
                panel.navTab.tabBtns[i].GetComponent<Button>().onClick.AddListener(() => { SoundManager.PlayEffect("BtnClip", 1); });
            }
        }
        else if(StringUtil.Empty(Session.myUserData.nick))
        {
            ShowNickNamePanel();
        }
        else if(!TutoPlayGamePanel.CheckFinished())
        {
            ShowPlayGamePanel();
        }
        else if(!TutoStartMiniGamePanel.CheckFinished())
        {
            ShowStartMiniGamePanel();
        }
        else if(!TutoChoosePotPanel.CheckFinished())
        {
            ShowChoosePotPanel();    
        }
        else if(!TutoGetRewardPanel.CheckFinished())
        {
            ShowGetRewardPanel();
        }
        else if(!TutoChooseSlotPanel.CheckFinished())
        {
            ShowChooseSlotPaenl();
        }
        else if(!TutoChooseFlowerPanel.CheckFinished())
        {
            ShowChooseFlowerPanel();
        }
        else if(!TutoPinkFlowerPanel.CheckFinished())
        {
            ShowPinkFlowerPanel();
        }
        else if(!TutoClosePanel.CheckFinished())
        {
            ShowClosePanel();
        }
        else if(!TutoChooseControlPanel.CheckFinished())
        {
            ShowChooseControlPanel();
        }
        else if(!TutoChooseUnlockPanel.CheckFinished())
        {
            // The unlock prompts read the garden list, so they wait until the control panel is shown.
            controlPanel = ControlPanel.Create();
            controlPanel.Shown.AddListener(ShowChooseUnlockPanel);
        }
        else if(!TutoUnlockPanel.CheckFinished())
        {
            // The callback order matters: the choose-unlock step is offered first, then the first
            // list item's button opens the unlock alert, and only then can ShowUnlockPanel attach
            // to UnlockAlertPanel.instance.
            controlPanel = ControlPanel.Create();
            controlPanel.Shown.AddListener(() =>
            {
                ShowChooseUnlockPanel();
                // The unlock prompt acts on the unlock alert, which the first list item opens.
                (GardenView.instance.listView.GetItemRendererList()[0] as ControlItemRenderer).button.onClick.Invoke();
                ShowUnlockPanel();
            });
        }
        else if (!TutoChooseSecondUnlockPanel.CheckFinished())
        {
            // The control step, the second-item prompt and the second unlock prompt are each
            // requested in turn; each one checks its own step flag and skips itself if that step
            // is already done.
            ShowChooseControlPanel();
            ShowChooseSecondUnlockPanel();
            ShowUnlockSecondPanel();
        }
        else if(!TutoCoinDiamondPanel.CheckFinished())
        {
            // The control panel is filled with the session's coin and diamond values and shown
            // before the tip, so the tip has the real counts beside it.
            controlPanel = ControlPanel.Create();
            controlPanel.coinTxt.text = Session.myUserData.coin.ToString();
            controlPanel.diamondTxt.text = Session.myUserData.diamond.ToString();
            controlPanel.Show();
            ShowCoinAndDiamondPanel();
        }
    }

    public void VisitTuto()
    {
        if (!TutoVisitFriendPanel.CheckFinished())
        {
            ShowVistFriendPanel();
        }
    }

    public void DressRoomTuto()
    {
        if (!TutoChooseDressPanel.CheckFinished())
        {
            ShowChooseDressPanel();
        }
    }

    public void RemenberOrderTuto()
    {
        if (!TutoRememberOrderPanel.CheckFinished())
        {
            ShowRememberOrderPanel();
        }
    }

    public void DressShowTuto()
    {
        if(!TutoDressShowPanel.CheckFinished())
        {
            ShowDressShowPanel();
        }
        else if(!TutoDressShowInsidePanel.CheckFinished())
        {
            ShowDressShowInsidePanel();
        }
        else if (!TutoDressMinePanel.CheckFinished())
        {
            ShowDressMinePanel();
        }
        else if (!TutoDressSharePanel.CheckFinished())
        {
            ShowDressSharePanel();
        }
        else if (!TutoDressRoomPanel.CheckFinished())
        {
            ShowDressRoomPanel();
        }
        else if (!TutoDressRoomSharePanel.CheckFinished())
        {
            ShowDressRoomSharePanel();
        }
    }

    public void FindDiffrenceTuto()
    {
        if(!TutoFindDifferencePanel.CheckFinished())
        {
            ShowFindDifferencePanel();
        }
    }

    public void PartyTuto()
    {
        Debug.LogError(TutoPartyPanel.CheckFinished());
        if(!TutoPartyPanel.CheckFinished())
        {
            ShowPartyPanel();
        }
    }

    public void RememberLostTuto()
    {
        if(!TutoRememberLostPanel.CheckFinished())
        {
            ShowRememberLostPanel();
        }
    }

    public void TryMakeupTuto(Garden garden)
    {
        if(!TutoTryMakeupPanel.CheckFinished())
        {
            ShowTryMakeupPanel(garden);
        }
    }

    /// <summary>
    /// Turns the player back on after it was hidden in NoobTuto, applies and saves the chosen
    /// clothes, and unlocks those dresses. Saving the avatar is what makes the next NoobTuto call
    /// skip the character step.
    /// </summary>
    private void OnAvatarCallback(AvatarData avatarData)
    {
        this.garden.player.gameObject.SetActive(true);
        this.garden.player.dbAvatar.SetClothes(avatarData);
        SaveManager.mySaveData.SaveAvatarData(avatarData);
        ConfigHelper.GetManager<DressManager>().UnlockDress(avatarData);

        ShowNickNamePanel();
    }

    /// <summary>
    /// The close button is made non-interactable, so this panel cannot be dismissed with it. Closed
    /// listeners run in the order added: first the play-game step, then the SDK role calls
    /// "createRole" followed by "enterServer".
    /// </summary>
    private void ShowNickNamePanel()
    {
        var panel = NicknamePanel.Create();
        panel.Closed.AddListener(ShowPlayGamePanel);
        panel.closeBtn.interactable = false;
        panel.closeBtn.onClick.AddListener(() => { SoundManager.PlayEffect("CloseClip", 1); });
        panel.confirmBtn.onClick.AddListener(() => { SoundManager.PlayEffect("BubbleClip", 1); });
        panel.randomBtn.onClick.AddListener(() => { SoundManager.PlayEffect("CloseClip", 1); });
        panel.Closed.AddListener(() => {
            SDKUtil.GetInstance().SetRoleInfo("createRole");
            SDKUtil.GetInstance().SetRoleInfo("enterServer");
        });
    }

    /// <summary>
    /// The click starts the FindMatch minigame before closing the prompt. When Closed then calls
    /// ShowStartMiniGamePanel, the minigame state has already been requested; that method shows
    /// nothing if the minigame panel is still null.
    /// </summary>
    private void ShowPlayGamePanel()
    {
        if(!TutoPlayGamePanel.CheckFinished())
        {
            var panel = TutoPlayGamePanel.Create();
            panel.txt.text = "";
            panel.button.onClick.AddListener(() =>
            {
                OnClickPlayButton();
                panel.Close();
                // The diamond drop manager is created on the minigame manager's object only after
                // the state change, with its award set to 5 for this guided round.
                MinigameManager.instance.diamondManager = DropAwardManager.Create<DropDiamondManager>(MinigameManager.instance.gameObject);
                MinigameManager.instance.diamondManager.award = 5;
                SoundManager.PlayEffect("BubbleClip", 1);
            });

            // Shows again the minigame button that NoobTuto hid before the avatar was chosen.
            MainPanel.instance.enterMinigameButton.gameObject.SetActive(true);
            panel.Closed.AddListener(ShowStartMiniGamePanel);
        }
    }

    /// <summary>
    /// Switches to the FindMatch minigame and disables its quit button when the panel already
    /// exists, so the guided round cannot be left. onAdjustResult is assigned rather than added to,
    /// so it replaces any handler already set.
    /// </summary>
    private void OnClickPlayButton()
    {
        ChooseMinigamePanel.currentMinigameType = MinigameType.FindMatch;
        GameController.instance.SetState(GameController.GameState.Minigame);
        if(FindMatchMinigamePanel.instance != null)
        {
            FindMatchMinigamePanel.instance.quitBtn.interactable = false;
        }
        MinigameManager.instance.onAdjustResult = OnAdjustResult;
    }

    /// <summary>
    /// Removes itself first, so it changes only the next result; that result is forced to award the
    /// flower with id "1".
    /// </summary>
    private void OnAdjustResult(MinigameResult result)
    {
        MinigameManager.instance.onAdjustResult -= OnAdjustResult;
        result.forceAwardFlower = true;
        result.awardFlowerId = "1";
    }

    /// <summary>
    /// Does nothing without an open FindMatch panel. The begin click starts the round through the
    /// minigame manager.
    /// </summary>
    private void ShowStartMiniGamePanel()
    {
        if (FindMatchMinigamePanel.instance == null)
        {
            return;
        }

        if (!TutoStartMiniGamePanel.CheckFinished())
        {
            string text = Language.GetStr("UI", "D_BeginLab0");
            var panel = TutoStartMiniGamePanel.Create();
            panel.start.text = text;
            panel.button.onClick.AddListener(() => 
            {
                FindMatchMinigameManager.instance.OnClickBegin();
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });

            // The -= before += keeps exactly one subscription even if this method runs twice, so
            // the choose-pot step is triggered once per prepare-finish.
            MinigameManager.instance.onPrepareFinish -= ShowChoosePotPanel;
            MinigameManager.instance.onPrepareFinish += ShowChoosePotPanel;
        }
    }

    /// <summary>
    /// Subscribes with += only, so repeated calls add duplicate handlers;
    /// OnCreateOperatorCallback's waitingForFirstOperator guard makes every call after the first
    /// return at once.
    /// </summary>
    private void ShowChoosePotPanel()
    {
        if (FindMatchMinigamePanel.instance == null)
        {
            return;
        }

        if (!TutoChoosePotPanel.CheckFinished())
        {
            FindMatchMinigameManager.instance.onCreateOperator += OnCreateOperatorCallback;
        }
    }

    /// <summary>
    /// Pauses the minigame and points the prompt at the new operator. The operator type's integer
    /// value picks the panel child to show, so the panel's children must be in the same order as
    /// FlowerOperator.Type. That child's second child becomes the mask and is moved onto the
    /// operator's icon.
    /// </summary>
    private void OnCreateOperatorCallback(FlowerOperator flowerOperator)
    {
        if (!waitingForFirstOperator)
        {
            return;
        }
        var panel = TutoChoosePotPanel.Create();
        FindMatchMinigameManager.instance.Pause();
        var toolIndex = (int)flowerOperator.operatorType;
        panel.transform.GetChild(toolIndex).gameObject.SetActive(true);
        panel.mask = panel.transform.GetChild(toolIndex).gameObject.transform.GetChild(1).gameObject;
        panel.mask.transform.position = flowerOperator.icon.transform.position;
        if (waitingForFirstOperator)
        {
            // Each branch hooks a different prompt button to the matching tool action. Fertilizer
            // uses manureButton, Watercan uses potButton, and any other type uses shovelButton.
            // Each click resumes the paused game.
            if(toolIndex == (int)FlowerOperator.Type.Fertilizer)
            {
                panel.manureButton.onClick.AddListener(() =>
                {
                    FindMatchMinigameManager.instance.OnClickFertilizer();
                    panel.Close();
                    FindMatchMinigameManager.instance.Unpause();
                    SoundManager.PlayEffect("BtnClip", 1);
                });
            }
            else if (toolIndex == (int)FlowerOperator.Type.Watercan)
            {
                panel.potButton.onClick.AddListener(() =>
                {
                    FindMatchMinigameManager.instance.OnClickWatercan();
                    panel.Close();
                    FindMatchMinigameManager.instance.Unpause();
                    SoundManager.PlayEffect("BtnClip", 1);
                });
            }
            else
            {
                panel.shovelButton.onClick.AddListener(() =>
                {
                    FindMatchMinigameManager.instance.OnClickShovel();
                    panel.Close();
                    FindMatchMinigameManager.instance.Unpause();
                    SoundManager.PlayEffect("BtnClip", 1);
                });
            }

            // Same -=/+= pattern as the prepare hook, so finishing the game opens the reward
            // prompt once.
            MinigameManager.instance.onGameFinish -= ShowGetRewardPanel;
            MinigameManager.instance.onGameFinish += ShowGetRewardPanel;
            waitingForFirstOperator = false;
        }
    }

    /// <summary>
    /// Claims the minigame reward through the game-over panel, then chains straight into the slot
    /// step rather than waiting for a Closed event.
    /// </summary>
    private void ShowGetRewardPanel()
    {
        if (FindMatchMinigamePanel.instance == null)
        {
            return;
        }

        if (!TutoGetRewardPanel.CheckFinished())
        {
            string text = Language.GetStr("Object", "AchieveItem_BtnLab1");
            var panel = TutoGetRewardPanel.Create();
            panel.getReward.text = text;
            panel.button.onClick.AddListener(() => 
            {
                MinigameOverPanel.instance.OnClickGetAward();
                panel.Close();
                ShowChooseSlotPaenl();
                SoundManager.PlayEffect("CurrentClip", 1);
            });
        }
    }

    /// <summary>
    /// Opens the flower management panel before asking for a flower, because the flower step clicks
    /// into that panel's item list.
    /// </summary>
    private void ShowChooseSlotPaenl()
    {
        if(!TutoChooseSlotPanel.CheckFinished())
        {
            var panel = TutoChooseSlotPanel.Create();
            panel.button.onClick.AddListener(() => 
            {
                var menu = FlowerManagePanel.Create();
                menu.Show();
                panel.Close();
                ShowChooseFlowerPanel();
                SoundManager.PlayEffect("BubbleClip", 1);
            });
        }
    }

    /// <summary>
    /// Clicks the first flower item before calling ShowPinkFlowerPanel, because that step returns
    /// early unless FlowerDetailPanel.instance is already set.
    /// </summary>
    private void ShowChooseFlowerPanel()
    {
        if (!TutoChooseFlowerPanel.CheckFinished())
        {
            var panel = TutoChooseFlowerPanel.Create();
            panel.button.onClick.AddListener(() => 
            {
                var list = FlowerManagePanel.Create();
                list.flowerItems[0].OnClick();
                panel.Close();
                ShowPinkFlowerPanel();
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    private void ShowPinkFlowerPanel()
    {
        if(FlowerDetailPanel.instance == null)
        {
            return;
        }

        if (!TutoPinkFlowerPanel.CheckFinished())
        {
            var panel = TutoPinkFlowerPanel.Create();
            // Assigning the event object makes both buttons share one UnityEvent. The prompt
            // therefore fires the detail panel's own flower action, and the close listener added
            // next also runs when the detail panel's real button is clicked.
            panel.button.onClick = FlowerDetailPanel.instance.flowerBtn.onClick;
            panel.button.onClick.AddListener(() => 
            {
                FlowerDetailPanel.instance.Close();
                panel.Close();
                SoundManager.PlayEffect("FlowerClip", 1);
            });

            // Hooking the detail panel's Closed event means the next step follows however the
            // detail panel ends up closed.
            FlowerDetailPanel.instance.Closed.AddListener(ShowClosePanel);
        }
    }

    /// <summary>
    /// Closes the flower management panel by invoking its own close button, so that panel's normal
    /// close logic runs.
    /// </summary>
    private void ShowClosePanel()
    {
        if(!TutoClosePanel.CheckFinished())
        {
            var panel = TutoClosePanel.Create();
            panel.button.onClick.AddListener(() =>
            {
                var menu = FlowerManagePanel.Create();
                menu.closeBtn.onClick.Invoke();
                panel.Close();
                SoundManager.PlayEffect("CloseClip", 1);
            });

            panel.Closed.AddListener(ShowChooseControlPanel);
        }
    }

    /// <summary>
    /// The label joins the localized garden caption with Session.gardenLevel. Clicking creates the
    /// control panel and stores it in the field, and the prompt closes only once that panel reports
    /// Shown.
    /// </summary>
    private void ShowChooseControlPanel()
    {
        if(!TutoChooseControlPanel.CheckFinished())
        {
            var panel = TutoChooseControlPanel.Create();
            panel.levelTxt.text = Language.GetStr("UI", "C_GardenLab") + Session.gardenLevel.ToString();
            panel.button.onClick.AddListener(() => 
            {
                var newControlPanel = ControlPanel.Create();
                controlPanel = newControlPanel;
                newControlPanel.Shown.AddListener(panel.Close);
                SoundManager.PlayEffect("BtnClip", 1);
            });

            // If the prompt closes without controlPanel ever being set, the chain stops here and
            // the unlock step is not offered.
            panel.Closed.AddListener(() => 
            {
                if(controlPanel != null)
                {
                    ShowChooseUnlockPanel();
                }
            });
        }
    }

    /// <summary>
    /// Reads the first garden list item, so the control panel's list must already be populated;
    /// NoobTuto defers this call to the Shown event for that reason. Clicking invokes the item's
    /// button, which opens the unlock alert, before ShowUnlockPanel, which needs
    /// UnlockAlertPanel.instance.
    /// </summary>
    private void ShowChooseUnlockPanel()
    {
        if(controlPanel == null)
        {
            return;
        }

        if(!TutoChooseUnlockPanel.CheckFinished())
        {
            string text = Language.GetStr("UI", "Fe_BtnLab1");
            var panel = TutoChooseUnlockPanel.Create();
            panel.unlock.text = text;
            panel.number.text = (GardenView.instance.listView.GetItemRendererList()[0] as ControlItemRenderer).number.text;
            panel.button.onClick.AddListener(() => 
            {
                (GardenView.instance.listView.GetItemRendererList()[0] as ControlItemRenderer).button.onClick.Invoke();
                ShowUnlockPanel();
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    /// <summary>
    /// Sets noCheckPay before pressing the alert's unlock button, then closes the alert. The next
    /// step is hooked on the alert's Closed event, so it fires from that Close call.
    /// </summary>
    private void ShowUnlockPanel()
    {
        if (!TutoUnlockPanel.CheckFinished())
        {
            string text = Language.GetStr("UI", "Fe_BtnLab1");
            var panel = TutoUnlockPanel.Create();
            panel.txt.text = text;
            panel.button.onClick.AddListener(() => 
            {
                UnlockAlertPanel.instance.noCheckPay = true;
                UnlockAlertPanel.instance.unlockBtn.onClick.Invoke();
                UnlockAlertPanel.instance.Close();
                panel.Close();
                SoundManager.PlayEffect("SkillClip", 1);
            });

            UnlockAlertPanel.instance.Closed.AddListener(ShowChooseSecondUnlockPanel);
        }
    }

    /// <summary>
    /// Works like ShowUnlockPanel for the second item and uses the same TutoUnlockPanel step flag.
    /// It chains on the prompt's own Closed event to the coin and diamond tip rather than on the
    /// alert's.
    /// </summary>
    private void ShowUnlockSecondPanel()
    {
        if (!TutoUnlockPanel.CheckFinished())
        {
            string text = Language.GetStr("UI", "Fe_BtnLab1");
            var panel = TutoUnlockPanel.Create();
            panel.txt.text = text;
            panel.button.onClick.AddListener(() =>
            {
                UnlockAlertPanel.instance.noCheckPay = true;
                UnlockAlertPanel.instance.unlockBtn.onClick.Invoke();
                UnlockAlertPanel.instance.Close();
                panel.Close();
                SoundManager.PlayEffect("SkillClip", 1);
            });

            panel.Closed.AddListener(ShowCoinAndDiamondPanel);
        }
    }

    /// <summary>
    /// Targets index 1, so the garden list needs at least two item renderers; clicking opens that
    /// item's alert before the second unlock prompt attaches to it.
    /// </summary>
    private void ShowChooseSecondUnlockPanel()
    {
        if (!TutoChooseSecondUnlockPanel.CheckFinished())
        {
            string text = Language.GetStr("UI", "Fe_BtnLab1");
            var panel = TutoChooseSecondUnlockPanel.Create();
            panel.unlock.text = text;
            panel.number.text = (GardenView.instance.listView.GetItemRendererList()[1] as ControlItemRenderer).number.text;
            panel.button.onClick.AddListener(() =>
            {
                (GardenView.instance.listView.GetItemRendererList()[1] as ControlItemRenderer).button.onClick.Invoke();
                ShowUnlockSecondPanel();
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    /// <summary>
    /// The tip text is fetched even when the step is done; it is passed into Create rather than set
    /// on a field. This is the last step of the first-time chain.
    /// </summary>
    private void ShowCoinAndDiamondPanel()
    {
        string text = Language.GetStr("UI", "F_Tip");
        if (!TutoCoinDiamondPanel.CheckFinished())
        {
            var panel = TutoCoinDiamondPanel.Create(text);
            panel.button.onClick.AddListener(() => 
            {
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    /// <summary>
    /// Copies the price shown on the main visit button and shares that button's click event.
    /// Clicking the prompt performs a real visit, and the close listener added next is also added
    /// to the main button's event.
    /// </summary>
    public void ShowVistFriendPanel()
    {
        if(!TutoVisitFriendPanel.CheckFinished())
        {
            var panel = TutoVisitFriendPanel.Create();
            panel.priceTxt.text = MainPanel.instance.visitBtn.priceTxt.text;
            panel.button.onClick = MainPanel.instance.visitBtn.button.onClick;
            panel.button.onClick.AddListener(() =>
            {
                panel.Close();
                SoundManager.PlayEffect("BubbleClip", 1);
            });
        }
    }

    /// <summary>
    /// Shares the main dress room button's event, so the prompt opens the real dress room and its
    /// close listener is added to that button too.
    /// </summary>
    public void ShowChooseDressPanel()
    {
        if(!TutoChooseDressPanel.CheckFinished())
        {
            string text = Language.GetStr("UI", "N_Lab");
            var panel = TutoChooseDressPanel.Create();
            panel.dialog.text = text;
            panel.button.onClick = MainPanel.instance.dressRoomBtn.onClick;
            panel.button.onClick.AddListener(() => 
            {
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    /// <summary>
    /// Stores the opened dress show panel so the share step can close it later; the prompt's Closed
    /// event leads to the inside-the-show step.
    /// </summary>
    private void ShowDressShowPanel()
    {
        if(!TutoDressShowPanel.CheckFinished())
        {
            var panel = TutoDressShowPanel.Create();
            panel.button.onClick.AddListener(() => 
            {
                dressShowPanel = DressShowPanel.Create();
                dressShowPanel.Show();
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });

            panel.Closed.AddListener(ShowDressShowInsidePanel);
        }
    }

    private void ShowDressShowInsidePanel()
    {
        if(!TutoDressShowInsidePanel.CheckFinished())
        {
            string text = Language.GetStr("Tutorial", "ShowButtonDesc");
            var panel = TutoDressShowInsidePanel.Create();
            panel.dialogTxt.text = text;
            panel.button.onClick.AddListener(() => 
            {
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });

            panel.Closed.AddListener(ShowDressMinePanel);
        }
    }

    /// <summary>
    /// Shares the event of the dress show panel's seventh tab button (index 6). This needs
    /// DressShowPanel.instance to exist and to have at least seven tabs, or this line throws.
    /// </summary>
    private void ShowDressMinePanel()
    {
        if (!TutoDressMinePanel.CheckFinished())
        {
            var panel = TutoDressMinePanel.Create();
            panel.button.onClick = DressShowPanel.instance.navTab.tabBtns[6].GetComponent<Button>().onClick;
            panel.button.onClick.AddListener(() =>
            {
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });

            panel.Closed.AddListener(ShowDressSharePanel);
        }
    }

    /// <summary>
    /// Leaves the dress show and opens the dress room through the main button. The static
    /// onPanelShown hook uses -=/+= so only one handler exists. It stays subscribed; once the room
    /// step is finished, later showings only hit ShowDressRoomPanel's finished check.
    /// </summary>
    private void ShowDressSharePanel()
    {
        if (!TutoDressSharePanel.CheckFinished())
        {
            string text = Language.GetStr("Tutorial", "ShareButtonDesc");
            var panel = TutoDressSharePanel.Create();
            panel.dialogTxt.text = text;
            panel.button.onClick.AddListener(() =>
            {
                // The show panel is stored by ShowDressShowPanel; after a resume that step did not
                // run in this session, so there is no show panel to close.
                if (dressShowPanel != null)
                {
                    dressShowPanel.Close();
                }
                MainPanel.instance.dressRoomBtn.onClick.Invoke();
                panel.Close();
                DressRoomPanel.onPanelShown -= ShowDressRoomPanel;
                DressRoomPanel.onPanelShown += ShowDressRoomPanel;
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    /// <summary>
    /// Explains the room's close control; the prompt's Closed event leads on to the room share
    /// step.
    /// </summary>
    private void ShowDressRoomPanel()
    {
        if(!TutoDressRoomPanel.CheckFinished())
        {
            string text = Language.GetStr("Tutorial", "CloseDesc");
            var panel = TutoDressRoomPanel.Create();
            panel.dialogTxt.text = text;
            panel.button.onClick.AddListener(() =>
            {
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });

            panel.Closed.AddListener(ShowDressRoomSharePanel);
        }
    }

    /// <summary>
    /// Takes the dress room panel that is open at click time and presses its dress show button;
    /// this is the last step of the dress chain.
    /// </summary>
    private void ShowDressRoomSharePanel()
    {
        if(!TutoDressRoomSharePanel.CheckFinished())
        {
            string text = Language.GetStr("Tutorial", "CreateButtonDesc");
            var panel = TutoDressRoomSharePanel.Create();
            panel.dialogTxt.text = text;
            panel.button.onClick.AddListener(() =>
            {
                dressRoomPanel = DressRoomPanel.instance;
                dressRoomPanel.dressShowBtn.onClick.Invoke();
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    /// <summary>
    /// Opens the party through the main panel's own party button, so the normal party logic runs.
    /// </summary>
    private void ShowPartyPanel()
    {
        if (!TutoPartyPanel.CheckFinished())
        {
            var panel = TutoPartyPanel.Create();
            panel.button.onClick.AddListener(() =>
            {
                MainPanel.instance.partyBtn.onClick.Invoke();
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    /// <summary>
    /// Invokes the click event of Garden.instance's player, passing the player of the garden given
    /// here as the argument.
    /// </summary>
    private void ShowTryMakeupPanel(Garden garden)
    {
        if(!TutoTryMakeupPanel.CheckFinished())
        {
            var panel = TutoTryMakeupPanel.Create();
            panel.button.onClick.AddListener(() =>
            {
                Garden.instance.player.onClick.Invoke(garden.player);
                panel.Close();
                SoundManager.PlayEffect("BtnClip", 1);
            });
        }
    }

    /// <summary>
    /// Starts the RememberOrder minigame with its quit button disabled when the panel exists. The
    /// round-ready hook is added with +=, and the callback removes it after the guided click.
    /// </summary>
    private void ShowRememberOrderPanel()
    {
        if(!TutoRememberOrderPanel.CheckFinished())
        {
            ChooseMinigamePanel.currentMinigameType = MinigameType.RememberOrder;
            GameController.instance.SetState(GameController.GameState.Minigame);
            if (RememberOrderMinigamePanel.instance != null)
            {
                RememberOrderMinigamePanel.instance.quitBtn.interactable = false;
            }
            RememberOrderMinigameManager.instance.onRoundReady += RememberOrderCallback;
        }
    }

    /// <summary>
    /// Points at the first box in disappearIndices. For example, if disappearIndices[0] is 3, the
    /// prompt sits at anchor 3 and its click presses box 3. Unsubscribing inside the click means
    /// later rounds get no prompt.
    /// </summary>
    private void RememberOrderCallback()
    {
        int index = RememberOrderMinigameManager.instance.disappearIndices[0];
        var panel = TutoRememberOrderPanel.Create(RememberOrderMinigamePanel.instance.minigameBoxAnchors[index].position);
        panel.button.onClick.AddListener(() =>
        {
            RememberOrderMinigameManager.instance.minigameBoxes[index].button.onClick.Invoke();
            RememberOrderMinigameManager.instance.onRoundReady -= RememberOrderCallback;
            if (panel != null)
            {
                panel.Close();
            }
            SoundManager.PlayEffect("BtnClip", 1);
        });
    }

    /// <summary>
    /// Starts the FindDifferent minigame the same way as the other guided minigames: quit disabled
    /// when its panel exists, and a round-ready hook that removes itself after one guided click.
    /// </summary>
    private void ShowFindDifferencePanel()
    {
        if(!TutoFindDifferencePanel.CheckFinished())
        {
            ChooseMinigamePanel.currentMinigameType = MinigameType.FindDifferent;
            GameController.instance.SetState(GameController.GameState.Minigame);
            if (SimpleBoxMinigamePanel.instance != null)
            {
                SimpleBoxMinigamePanel.instance.quitBtn.interactable = false;
            }

            FindDifferentMinigameManager.instance.onRoundReady += FindDifferenceCallback;
        }
    }

    /// <summary>
    /// The correct box is looked up again at click time rather than cached, so the click goes to
    /// whichever box the manager reports as correct then.
    /// </summary>
    private void FindDifferenceCallback()
    {
        var panel = TutoFindDifferencePanel.Create(FindDifferentMinigameManager.instance.GetCorrectBox().transform.position);
        panel.button.onClick.AddListener(() =>
        {
            FindDifferentMinigameManager.instance.GetCorrectBox().button.onClick.Invoke();
            FindDifferentMinigameManager.instance.onRoundReady -= FindDifferenceCallback;
            if (panel != null)
            {
                panel.Close();
            }
            SoundManager.PlayEffect("BtnClip", 1);
        });
    }

    /// <summary>
    /// Starts the FindMissing minigame with the same disabled-quit setup and a one-time round-ready
    /// hook.
    /// </summary>
    private void ShowRememberLostPanel()
    {
        if(!TutoRememberLostPanel.CheckFinished())
        {
            ChooseMinigamePanel.currentMinigameType = MinigameType.FindMissing;
            GameController.instance.SetState(GameController.GameState.Minigame);
            if (SimpleBoxMinigamePanel.instance != null)
            {
                SimpleBoxMinigamePanel.instance.quitBtn.interactable = false;
            }
            FindMissingMinigameManager.instance.onRoundReady += RememberLostCallback;
        }
    }

    /// <summary>
    /// Places the prompt on the correct box and presses that box again when clicked, then removes
    /// the hook so only the first ready round is guided.
    /// </summary>
    private void RememberLostCallback()
    {
        var panel = TutoRememberLostPanel.Create(FindMissingMinigameManager.instance.GetCorrectBox().transform.position);
        panel.button.onClick.AddListener(() =>
        {
            FindMissingMinigameManager.instance.GetCorrectBox().button.onClick.Invoke();
            FindMissingMinigameManager.instance.onRoundReady -= RememberLostCallback;
            if (panel != null)
            {
                panel.Close();
            }
            SoundManager.PlayEffect("BtnClip", 1);
        });
    }
}
