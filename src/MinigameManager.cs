/*
 * Base controller for a timed minigame with a start countdown, a score, a short penalty state and
 * gold and optional diamond drops. Enter builds the panel through the overridable CreatePanel,
 * fills a fresh MinigameResult, spawns the background and drop managers and wires the quit and
 * begin buttons. OnClickBegin then runs the 3-2-1 prepare text, and its final callback sets
 * isGameBegin. A subclass calls UpdateGameTimer and UpdatePenaltyTimer each frame, and when time
 * runs out the result passes through onAdjustResult to the over panel, whose award button calls
 * Exit.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

//游戏控制器
public class MinigameManager : MonoBehaviour
{
    public static MinigameManager m_instance;
    /// <summary>
    /// Subclasses hide this with their own instance property whose setter also writes here, so code
    /// using the base type sees the same controller.
    /// </summary>
    public static MinigameManager instance { get { return m_instance; } set { m_instance = value; } }

    //游戏面板
    public MinigamePanel m_minigamePanel;
    /// <summary>
    /// The subclass panel setter also assigns this field, and Enter depends on that because it
    /// reads the base panel right after CreatePanel.
    /// </summary>
    public MinigamePanel minigamePanel { get { return m_minigamePanel; } set { m_minigamePanel = value; } }

    public MinigameResult minigameResult;

    //小游戏背景
    public MinigameBackground minigameBackground;

    //小游戏奖励管理
    public DropGoldManager goldManager;
    public DropDiamondManager diamondManager;
    public bool isGameBegin;

    //小游戏暂停
    public bool isGamePause;

    public float gameDuration; //游戏总时间
    public float gameTimer; //游戏倒计时
    public bool isGameOver; //游戏结束

    public float penaltyDuration; //惩罚时间
    public float penaltyTimer; //惩罚倒计时
    public bool hasPenalty; //惩罚中

    //掉落坐标范围
    public float minDropX;
    public float maxDropX;
    public float dropY;
    public float dropZ;

    public Action onPrepareFinish;
    /// <summary>
    /// Called with the result just before the over panel is created, so listeners can change values
    /// that the panel then shows.
    /// </summary>
    public Action<MinigameResult> onAdjustResult;
    public Action onGameFinish; 

    //进入
    public virtual void Enter()
  {
    // CreatePanel must come first, because every minigamePanel access below uses the panel it
    // creates, and the base version creates nothing.
    CreatePanel();

    //初始化游戏状态
    gameDuration = 45f;
    gameTimer = gameDuration;
    penaltyDuration = 1f;

    //初始化奖励花朵和金币和钻石数量
    AwardConfigManager awardManager = ValsaNor.ConfigHelper.GetManager<AwardConfigManager>();
    minigameResult = new MinigameResult();
    // An award flower is chosen only when at least one flower is unlocked and the award config
    // offers one. Otherwise awardFlowerId stays null and HasAwardFlower reports false.
    if (ValsaNor.ConfigHelper.GetManager<FlowerManager>().GetUnlockedDataNumber() > 0 && awardManager.HasAwardFlower())
    {
      minigameResult.awardFlowerId = awardManager.GetAwardFlowerId();
    }

    minigameBackground = MinigameBackground.Create();
    minigameBackground.Show();

        //游戏奖励管理
        goldManager = DropAwardManager.Create<DropGoldManager>(this.gameObject);
        // Diamonds are optional, which is why every later use of diamondManager checks for null.
        if (awardManager.HasDropDiamond())
        {
            diamondManager = DropAwardManager.Create<DropDiamondManager>(this.gameObject);
        }

    //初始化游戏面板
    minigamePanel.beginBtn.gameObject.SetActive(true);
    minigamePanel.gameDescriptionTxt.gameObject.SetActive(true);
    minigamePanel.gamePrepareText.gameObject.SetActive(false);

    minigamePanel.gameTimerTxt.text = gameDuration.ToString("0.0"); //游戏倒计时
    minigamePanel.gameTimerImg.fillAmount = 1f;
    minigamePanel.gameStatusTxt.text = ValsaNor.Language.GetStr("UI", "D_StatusLab0");
    //游戏描述文本-这个子类修改
    minigamePanel.gameDescriptionTxt.text = ValsaNor.Language.GetStr("UI", "D_DescC");
    minigamePanel.beginTxt.text = ValsaNor.Language.GetStr("UI", "D_BeginLab0");
    SetScoreText(0);

    //按钮事件
    minigamePanel.quitBtn.onClick.AddListener(OnClickQuit);
    minigamePanel.beginBtn.onClick.AddListener(OnClickBegin);
  }

    //退出
    public virtual void Exit()
  {
    // Recycle calls Destroy on this object, and Unity applies that at the end of the frame, so the
    // rest of Exit still runs.
    Recycle();
    minigamePanel.Close();
    minigameBackground.Close();

    minigamePanel.quitBtn.onClick.RemoveListener(OnClickQuit);
    minigamePanel.beginBtn.onClick.RemoveListener(OnClickBegin);

    GameController.instance.SetState(GameController.GameState.Garden);
  }

  //创建游戏面板
  public virtual void CreatePanel() {}

  //回收控制器
  public void Recycle()
  {
    Destroy(this.gameObject);

        //小游戏奖励金币管理也回收
        if (goldManager != null)
        {
            // Both managers are set to null once the timer ends, so these checks stop them being
            // recycled a second time.
            goldManager.Recylce();
        }

        if (diamondManager != null)
        {
            diamondManager.Recylce();
        }
  }

  //暂停
  public void Pause()
  {
    // Only the drop managers are paused here; the subclass Update also returns early while
    // isGamePause is set.
    isGamePause = true;

    if (goldManager != null)
    {
      goldManager.Pause();
    }

    if (diamondManager != null)
    {
      diamondManager.Pause();
    }
  }

  //继续
  public void Unpause()
  {
    isGamePause = false;

    if (goldManager != null)
    {
      goldManager.Unpause();
    }

    if (diamondManager != null)
    {
      diamondManager.Unpause();
    }
  }


  //点击开始
  public virtual void OnClickBegin()
  {
    //隐藏开始提示
    minigamePanel.beginBtn.gameObject.SetActive(false);
    minigamePanel.gameDescriptionTxt.gameObject.SetActive(false);

    minigamePanel.gamePrepareText.gameObject.SetActive(true);
    // Starts the prepare countdown, and the callbacks set below change the shown number and
    // sounds, while onTextFinish starts actual play.
    minigamePanel.gamePrepareText.CountDown();
    minigamePanel.gamePrepareText.onNumber3Start = OnPrepareNumber3Start;
    minigamePanel.gamePrepareText.onNumber2Start = OnPrepareNumber2Start;
    minigamePanel.gamePrepareText.onNumber1Start = OnPrepareNumber1Start;
    minigamePanel.gamePrepareText.onTextStart = OnPrepareTextStart;
    minigamePanel.gamePrepareText.onTextFinish = OnPrepareTextFinish;

    goldManager.Begin();
    if (diamondManager != null)
    {
      diamondManager.Begin();
    }

    //播放准备音效
    SoundManager.PlayEffect ("BubbleClip", 1f);
  }

  //准备时叫3
  public virtual void OnPrepareNumber3Start()
  {
    minigamePanel.gamePrepareText.txt.text = "3";
    SoundManager.PlayEffect ("BubbleClip", 1f);
  }

  //准备时叫2
  public virtual void OnPrepareNumber2Start()
  {
    minigamePanel.gamePrepareText.txt.text = "2";
    SoundManager.PlayEffect ("BubbleClip", 1f);
  }

  //准备时叫1
  public virtual void OnPrepareNumber1Start()
  {
    minigamePanel.gamePrepareText.txt.text = "1";
    SoundManager.PlayEffect ("BubbleClip", 1f);
  }

  //准备叫开始
  public virtual void OnPrepareTextStart()
  {
    minigamePanel.gamePrepareText.txt.text = ValsaNor.Language.GetStr("UI", "D_BeginLab0");
    SoundManager.PlayEffect ("CurrentClip", 1f);
  }

  //准备结束
  public virtual void OnPrepareTextFinish()
  {
    minigamePanel.gameStatusTxt.text = ValsaNor.Language.GetStr("UI", "D_StatusLab1");
    minigamePanel.gamePrepareText.gameObject.SetActive(false);
    // This is the only place isGameBegin turns true, so subclass input and timers stay idle
    // through the 3-2-1 countdown.
    isGameBegin = true;

    if(onPrepareFinish != null)
    {
        onPrepareFinish();
    }
  }

  //点击退出
  public void OnClickQuit()
  {
    QuitMinigamePanel panel = QuitMinigamePanel.Create();
    panel.Show(minigameResult);
    panel.onClickCancel = OnCancelQuit;
    panel.onClickConfirm = OnConfirmQuit;
    // The game stays paused while the quit panel is open: cancel calls Unpause, and confirm calls
    // Exit.
    Pause();
  }

  public void OnCancelQuit()
  {
    Unpause();
  }

  public void OnConfirmQuit()
  {
    Exit();
  }

  //错误惩罚
  public void TakePenalty()
  {
    hasPenalty = true;
    // Each wrong answer restarts the full penaltyDuration instead of adding to the time left.
    penaltyTimer = penaltyDuration;
    minigamePanel.gameStatusTxt.text = ValsaNor.Language.GetStr("UI", "D_StatusLab3");

    //播放错误音效
    SoundManager.PlayEffect("ErrorClip", 1f);
  }

  //添加分数已通知UI更新分数文本
  public void AddScore(int score)
  {
    minigameResult.score += score;
    SetScoreText(minigameResult.score);
  }

  //设置分数
  public void SetScoreText(int score)
  {
    // The label shows the localized prefix followed directly by the number.
    minigamePanel.gameScoreTxt.text = ValsaNor.Language.GetStr("UI", "D_ScoreLab") + score;
  }

  //游戏计时
  public void UpdateGameTimer()
  {
    gameTimer -= Time.deltaTime;

    //倒计时结束
    if (gameTimer <= 0f)
    {
      //重置游戏计时
      minigamePanel.gameTimerTxt.text = "0.0";
      minigamePanel.gameTimerImg.fillAmount = 1f;
      minigamePanel.gameTimerImg.material.SetFloat("_Fill", 1f);

      //游戏结束
      isGameOver = true;

      // Recycling and clearing the managers here means a later Recycle from Exit skips them.
      if (goldManager != null)
      {
        goldManager.Recylce();
        goldManager = null;
      }

      if (diamondManager != null)
      {
        diamondManager.Recylce();
        diamondManager = null;
      }

      if (onAdjustResult != null)
      {
        onAdjustResult(minigameResult);
      }

      //结果面板
      MinigameOverPanel panel = MinigameOverPanel.Create();
      panel.Show(minigameResult);
      // Taking the award from the over panel is what calls Exit and returns to the garden.
      panel.onClickGetAward = Exit;

      if(onGameFinish != null)
      {
        onGameFinish();
      }

      //玩小游戏一次，算一次完成次数
      ValsaNor.ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.MiniGame, 1);
    }
    //计时条更新
    else
    {
      minigamePanel.gameTimerTxt.text = gameTimer.ToString("0.0");
      //使用Shader实现闪烁
      float elapsedFraction = 1f - gameTimer / gameDuration;
      minigamePanel.gameTimerImg.fillAmount = 1f - elapsedFraction; 
      minigamePanel.gameTimerImg.material.SetFloat("_Fill", elapsedFraction); 
    }
  }

  //惩罚倒计时
  public void UpdatePenaltyTimer()
  {
    //没有惩罚
    if (!hasPenalty)
    {
      return;
    }

    // The countdown runs only while hasPenalty is set, and at zero or below the status text
    // returns to the playing label.
    penaltyTimer -= Time.deltaTime;

    //计时没到
    if (penaltyTimer > 0)
    {
      return;
    }

    //恢复正常
    hasPenalty = false;
    minigamePanel.gameStatusTxt.text = ValsaNor.Language.GetStr("UI", "D_StatusLab1");
  }
}
