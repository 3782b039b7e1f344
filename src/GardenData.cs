/*
 * Builds a snapshot of one garden's layout and contents from a save. The constructor makes that
 * save current and reloads ControlManager, so ability levels are read from it. From those levels
 * it derives the slot and page counts and the decoration flags. It then loads the player, avatar
 * and plant lists, clears the current save and reloads ControlManager again.
 */
using System.Collections.Generic;
using UnityEngine;
using ValsaNor;

public class GardenData
{
    public int level;
    public int slotNumber;
    public int pageNumber;
    public bool hasRainbow;
    public bool hasTree;
    public bool hasBird;
    public PlayerData playerData;
    public AvatarData avatarData;
    public List<int> plantedSlotIndex;
    public List<int> plantedPageIndex;
    public List<string> plantedFlowerIds;

    public GardenData(SaveData saveData)
    {
        SaveManager.currentSaveData = saveData;
        ControlManager.Reload();
        level = ConfigHelper.GetManager<AbilityManager>().GetData("1").GetLevel();
        // One slot starts open, and each ability above level 0 adds its unlockPos.
        slotNumber = 1;
        for (int i = 0; i < ConfigHelper.GetManager<AbilityManager>().Count; i ++)
        {
            AbilityData abilityData = ConfigHelper.GetManager<AbilityManager>().GetDataByIndex<AbilityData>(i);
            if (abilityData.GetLevel() == 0)
            {
                continue;
            }
            slotNumber += abilityData.unlockPos;
        }
        // One spare page is kept beyond those needed: 10 slots need ceil(10 / 9) = 2 pages, so
        // pageNumber is 3.
        pageNumber = Mathf.CeilToInt(slotNumber / (float)GardenPageParam.slot) + 1;
        hasRainbow = (ConfigHelper.GetManager<AbilityManager>().GetData("2").GetLevel() > 0);
        hasTree = (ConfigHelper.GetManager<AbilityManager>().GetData("3").GetLevel() > 0);
        hasBird = (ConfigHelper.GetManager<AbilityManager>().GetData("4").GetLevel() > 0);

        playerData = saveData.LoadPlayerData();
        avatarData = saveData.LoadAvatarData();
        plantedSlotIndex = new List<int>();
        plantedPageIndex = new List<int>();
        plantedFlowerIds = new List<string>();
        // Fills the three parallel lists so that entry i of each describes the same planted
        // flower.
        saveData.LoadPlantList(plantedFlowerIds, plantedSlotIndex, plantedPageIndex);
        SaveManager.currentSaveData = null;
        ControlManager.Reload();
    }
}
