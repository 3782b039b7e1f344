/*
 * Spawns collectible gold on planted flowers. At home, FixedUpdate counts down a random 6 to 12
 * second timer, and each expiry puts an AwardConfigManager award on a random flower without gold.
 * On a visit, Show schedules a single placement half a second later with VisitConfigManager's
 * award, and only when that manager allows one. Create sets isVisit before calling Show, which
 * depends on it.
 */
using System.Collections.Generic;
using UnityEngine;

using ValsaNor;

public class GardenFlowerGoldManager : MonoBehaviour
{
    private float timer;
    private float minDuration;
    private float maxDuration;
    private bool isVisit;

    public void Show()
    {
        if (isVisit)
        {
            if (ConfigHelper.GetManager<VisitConfigManager>().CanAward())
            {
                DelayCall.Call(CreateGold, 0.5f);
            }
        }
        else
        {
            ResetCreateTimer();
        }
    }

    public void Recycle()
    {
        Destroy(this);
    }

    public static GardenFlowerGoldManager Create(bool isVisit = false)
    {
        GardenFlowerGoldManager goldManager = Garden.instance.gameObject.AddComponent<GardenFlowerGoldManager>();
        goldManager.isVisit = isVisit;
        goldManager.Show();
        return goldManager;
    }

    void FixedUpdate()
    {
        if (isVisit)
        {
            return;
        }
        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so the countdown follows
        // physics time.
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            ResetCreateTimer();
            CreateGold();
        }
    }

    private void CreateGold()
    {
        List<Flower> plantFlowers = Garden.instance.GetPlantedFlowers();
        for (int i = 0; i < plantFlowers.Count; i ++)
        {
            // Flowers that already hold gold are dropped. i steps back after RemoveAt so the
            // element shifted into position i is still checked.
            if (plantFlowers[i].flowerGold != null)
            {
                plantFlowers.RemoveAt(i);
                i --;
            }
        }
        if (plantFlowers.Count == 0)
        {
            return;
        }
        if (isVisit)
        {
            plantFlowers.GetRandom().CreateGold(ConfigHelper.GetManager<VisitConfigManager>().GetAward());
        }
        else
        {
            plantFlowers.GetRandom().CreateGold(ConfigHelper.GetManager<AwardConfigManager>().GetFlowerGoldAward());
        }
    }

    private void ResetCreateTimer()
    {
        minDuration = 6;
        maxDuration = 12;
        timer = Random.Range(minDuration, maxDuration);
    }
}
