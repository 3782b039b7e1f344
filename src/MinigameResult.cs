/*
 * Holds the outcome of one minigame run, and HasAwardFlower is true when awardFlowerId is neither
 * null nor empty.
 */
using UnityEngine;
using System;

public class MinigameResult
{
  public int score; //总分
  public int dropGold; //掉落金币
  public int dropDiamond; //掉落钻石

  public string awardFlowerId; //获得的第一朵花
  public bool forceAwardFlower; //强制掉落奖励花

  public bool HasAwardFlower()
  {
    return !String.IsNullOrEmpty(awardFlowerId);
  }
}
