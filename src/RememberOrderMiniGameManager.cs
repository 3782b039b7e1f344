/*
 * Memory minigame in which six planted flowers fade out one at a time in random order, and the
 * player must tap their boxes in that same order. Enter plants the flowers, RefreshRound resets
 * the per-round lists, and Update ticks the game timer, the penalty timer and UpdateDisappear.
 * When the last flower has faded out, the mask hides and isRoundReady lets OnClickBox check taps
 * against disappearIndices from the front. A fully correct sequence shortens the fade interval,
 * and after the last flower fades back in, OnFlowerFadeIn starts the next round.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//记住顺序的小游戏
public class RememberOrderMinigameManager : MinigameManager
{
  public static RememberOrderMinigameManager m_instance;
  /// <summary>
  /// The setter also writes MinigameManager.instance, so the base static and this one refer to the
  /// same controller.
  /// </summary>
  public static RememberOrderMinigameManager instance { get { return m_instance; } set { MinigameManager.instance = value; m_instance = value; } }

  //游戏面板
  public RememberOrderMinigamePanel m_minigamePanel;
  /// <summary>
  /// Setting this also sets base.minigamePanel, which base.Enter reads after CreatePanel returns.
  /// </summary>
  public RememberOrderMinigamePanel minigamePanel { get { return m_minigamePanel; } set { base.minigamePanel = value; m_minigamePanel = value; } }

  public int correctScore; //正确的分数

  public float disappearTimer; //消失倒计时
  public float disappearLength; //消失时间间隔
  public float disappearDump; //消失速度衰减

  public bool isRoundReady; //回合准备好

  public List<string> availableFlowerIds;
  public List<string> plantFlowerIds;

  public List<Flower> allFlowers; //所有花
  public List<Flower> appearedFlowers; //已出现花
  public List<Flower> disappearedFlowers; //已隐藏花

  public List<MinigameBox> minigameBoxes;
  public List<int> disappearIndices; //隐藏顺序

  //准备结束时
  public Action onRoundReady;

  //进入
  public override void Enter()
  {
    instance = this;
    base.Enter();

    //规则描述
    minigamePanel.gameDescriptionTxt.text = ValsaNor.Language.GetStr("UI", "D_DescB");

    //由于这个游戏初始化是在MinigameManager，所以只能根据外部数据调适
    minDropX = minigameBackground.leftBorder.position.x;
    // Drops fall only over the left half, from the left border to the middle border, at the left
    // border's height and depth.
    maxDropX = minigameBackground.middleBorder.position.x;
    dropY = minigameBackground.leftBorder.position.y;
    dropZ = minigameBackground.leftBorder.position.z;

    //实例化小游戏---------
    availableFlowerIds = ValsaNor.ConfigHelper.GetManager<FlowerManager> ().GetOwnedIds ();
    //获得的第一朵花，插入可用的花
    if (minigameResult.HasAwardFlower ())
    {
      // Inserting at index 0 lets the loop below take the award flower for the first planted slot.
      availableFlowerIds.Insert(0, minigameResult.awardFlowerId);
    }

    // Example: disappearLength starts at 1.5 s and is multiplied by 0.9 after each finished round,
    // giving 1.35 s and then 1.215 s.
    correctScore = 20;
    disappearLength = 1.5f;
    disappearDump = 0.9f;

    //所有花的位置
    var allFlowerIndices = new List<int>
    {
      0, 1, 3, 4, 6, 7  
    };

    plantFlowerIds = new List<string>();
    allFlowers = new List<Flower>();

    bool isSnow = false;
    //如果是第一次玩这个小游戏必定出现奖励花和雪花
    for (int i = 0; i < allFlowerIndices.Count; i++)
    {
      // Background slots 0, 1, 3, 4, 6 and 7 are used, so six flowers are planted, and allFlowers
      // keeps them in planting order.
      int index = allFlowerIndices[i];
      string flowerId;
      if (i == 0 && minigameResult.HasAwardFlower())
      {
        flowerId = availableFlowerIds[0];
        // Removing the award id keeps later random picks from choosing it again, while other ids
        // can still repeat.
        availableFlowerIds.RemoveAt(0);
      }
      else
      {
        flowerId = availableFlowerIds.GetRandom();
      }
      plantFlowerIds.Add(flowerId);

      MinigameSlot slot = minigameBackground.slots[index];
      slot.PlantFlower(flowerId);
      // Only the first planted flower whose id the player doesn't own plays snow, and isSnow
      // blocks any later one.
      if (!ValsaNor.ConfigHelper.GetManager<FlowerManager> ().HasOwn (flowerId) && !isSnow)
      {
        isSnow = true;
        slot.flower.PlaySnow();
      }
      allFlowers.Add(slot.flower);
    }

    //初始化训练回合
    RefreshRound();
  }

  //创建游戏面板
  public override void CreatePanel()
  {
    minigamePanel = RememberOrderMinigamePanel.Create();
    minigamePanel.Show();
  }

  public static RememberOrderMinigameManager Create()
  {
    return new GameObject("RememberOrderMinigameManager").AddComponent<RememberOrderMinigameManager>();
  }

  //点击开始
  public override void OnClickBegin()
  {
    base.OnClickBegin();

    //代码中初始化格子
    minigamePanel.Reload(plantFlowerIds, OnClickBox);
    //让格子遮罩出现
    minigamePanel.MaskFadeIn();
    // Boxes are built from plantFlowerIds in order, so box i stands for allFlowers[i], which
    // OnClickBox depends on.
    minigameBoxes = minigamePanel.minigameBoxes;
  }

  //刷新回合
  public void RefreshRound()
  {
    // minigameBoxes is still null when Enter calls this, before any boxes exist.
    if (minigameBoxes != null)
    {
      foreach (MinigameBox box in minigameBoxes)
      {
        SetBoxToNormal(box);
      }
    }

    isRoundReady = false;
    disappearTimer = 0f;
    disappearIndices = new List<int>();
    disappearedFlowers = new List<Flower>();

    //计算出现的花朵
    appearedFlowers = new List<Flower>(allFlowers);
  }

  //点击格子
  public void OnClickBox(MinigameBox box)
  {
    // Taps are ignored before the countdown ends, during a penalty and while flowers are still
    // fading out.
    if(!isGameBegin)
    {
      return;
    }

    //暂停惩罚
    if (hasPenalty)
    {
      return;
    }

    //未开始
    if (!isRoundReady)
    {
      return;
    }

    // Example: if flowers 3 and then 0 faded out, the first tap must be box 3 and the next box 0.
    int index = minigameBoxes.IndexOf(box);
    //点击的是正确的花朵
    if (index == disappearIndices[0]) 
    {
      //提示HUD
      Flower previousFlower = disappearedFlowers[0];
      SimpleFadeOutHUD hud = SimpleFadeOutHUD.CreateNumber(correctScore);
      hud.transform.position = previousFlower.scoreHUDAnchor.transform.position;
      previousFlower.PlayFlash();
      previousFlower.PlayFadeIn();
      disappearIndices.RemoveAt(0);
      disappearedFlowers.RemoveAt(0);

      AddScore(correctScore);
      SetBoxToGray(box);

      //所有花朵已出现
      if (disappearIndices.Count == 0)
      {
        // Clearing isRoundReady blocks taps, and the next round waits for this last flower's
        // fade-in through onFadeIn.
        isRoundReady = false;
        disappearLength *= disappearDump; //加速
        previousFlower.onFadeIn = OnFlowerFadeIn;
      }

      //播放正确音效
      SoundManager.PlayEffect ("FlowerClip", 1f);
    }
    //出错惩罚
    else
    {
      box.PlayWrong();
      TakePenalty();

      //播放错误音效
      SoundManager.PlayEffect("ErrorClip", 1f);
    }
  }

  //花朵出现后回调
  public void OnFlowerFadeIn(Flower flower)
  {
    // Unsubscribing keeps this handler from running again on the flower's later fade-ins.
    flower.onFadeIn -= OnFlowerFadeIn;
    minigamePanel.MaskFadeIn();
    RefreshRound();
  }

  public void SetBoxToGray(MinigameBox box)
  {
    box.tickImg.gameObject.SetActive(true);

    var material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
    box.flowerImg.material = material;
    box.button.targetGraphic.material = material;
    material.SetFloat("_GrayLerp", 1f);
  }

  public void SetBoxToNormal(MinigameBox box)
  {
    box.tickImg.gameObject.SetActive(false);
    // Clearing the material makes the UI use its default material again, which undoes
    // SetBoxToGray.
    box.flowerImg.material = null;
    box.button.targetGraphic.material = null;
  }

  public void Update ()
  {
    if (!isGameBegin)
    {
      return;
    }

    //游戏暂停等待
    if (isGamePause)
    {
      return;
    }

    //游戏结束
    if (isGameOver)
    {
      return;
    }

    // Fading continues during a penalty, and only pause, game over and the pre-countdown phase
    // stop all three updates.
    UpdateGameTimer();
    UpdatePenaltyTimer();
    UpdateDisappear();
  }

  //花朵消失
  public void UpdateDisappear()
  {
    //所有花朵已消失
		if (appearedFlowers.Count == 0)
		{
			// Nothing fades while the player answers or while the last correct flower fades back
			// in, because appearedFlowers stays empty until RefreshRound.
			return;
		}

    disappearTimer += Time.deltaTime;

    //等待总时间过了
    if (disappearTimer < disappearLength)
    {
      return;
    }

    // The timer resets after each fade, so one flower disappears every disappearLength seconds,
    // for example every 1.5 s in the first round.
    disappearTimer = 0f;

    //有随机一朵花消失
    Flower flower = appearedFlowers.GetRandom();
    flower.PlayFlash();
    flower.PlayFadeOut();

    appearedFlowers.Remove(flower);
    disappearedFlowers.Add(flower);
    // Stores the flower's planting index, which OnClickBox matches against box positions in fade
    // order.
    disappearIndices.Add(allFlowers.IndexOf(flower));

    //本回合结束
    if (appearedFlowers.Count == 0)
    {
      // Hiding the mask and setting isRoundReady here opens the answer phase.
      minigamePanel.MaskFadeOut();
      isRoundReady = true;
      if (onRoundReady != null)
      {
        onRoundReady();
      }
    }
  }
}
