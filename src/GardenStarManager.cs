/*
 * Spawns stars on random unplanted garden slots on a configured interval. A timer counts down in
 * Update and is reset each time it expires, whether or not a free slot was found.
 */
using System.Collections.Generic;
using UnityEngine;

public class GardenStarManager : MonoBehaviour
{
    float timer;
    List<GardenStar> stars = new List<GardenStar>();

    public void Show()
    {
        ResetCreateTimer();
    }

    public void Recycle()
    {
        Destroy(this);
    }

    public static GardenStarManager Create()
    {
        GardenStarManager starManager = Garden.instance.gameObject.AddComponent<GardenStarManager>();
        starManager.Show();
        return starManager;
    }

    void Update()
    {
        this.timer -= Time.deltaTime;
        if (this.timer <= 0)
        {
            // The timer is reset before the slot check, so when the garden is full the next
            // attempt comes a whole interval later.
            ResetCreateTimer();

            var unplantSlots = Garden.instance.GetUnplantSlots();
            if (unplantSlots.Count == 0)
            {
                return;
            }


            GardenPageSlot slot = unplantSlots.GetRandom();
            GardenStar star = slot.CreateStar();
            stars.Add(star);
        }
    }

    void ResetCreateTimer()
    {
        // The interval is reread from config on every reset.
        this.timer = ValsaNor.ConfigHelper.GetManager<AwardConfigManager>().GetStarCreateDuration();
    }

}
