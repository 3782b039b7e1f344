using UnityEngine;

//游戏小格子
public class MinigameSlot:GardenSlot
{
}
