/*
 * Minigame backdrop prefab that exposes border transforms used to place drops and a list of slots
 * that hold planted flowers. Create instantiates it under the game container, and recycling it
 * also recycles every slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinigameBackground : PopUpPanel
{
  //掉落位置
  public Transform leftBorder;
  public Transform middleBorder;
  public Transform rightBorder;

  public List<MinigameSlot> slots;

  //回收
  public override void Recycle()
  {
    base.Recycle();
    foreach (var slot in slots)
    {
      slot.Recycle();
    }
  }

  public static MinigameBackground Create()
  {
    return ResourceManager.Instantiate<MinigameBackground>("Prefab/Minigame", "MinigameBackground", GameContainer.GetContainer());
  }
}
