/*
 * Keeps one manager object that checks on a timer whether to spawn an ad chest in the garden.
 * Create makes the object on first use and starts the timer. Recycle removes the chest and the
 * object, and OnDestroy clears the static so the next Create builds anew.
 */
using ValsaNor;
using UnityEngine;

public class GardenChestManager : MonoBehaviour
{
    private GardenChest chest;

    public void Show()
    {
        Timer.Add(gameObject, OnTick, 5);
    }

    public void Recycle()
    {
        if(chest != null)
        {
            chest.Recycle();
        }
        Destroy(gameObject);
    }
    
    static GardenChestManager instance;
    void Awake()
    {
    }
    void OnDestroy()
    {
        instance = null;
    }
    public static GardenChestManager Create()
    {
        if (instance == null)
        {
            instance = new GameObject("GardenChestManager").AddComponent<GardenChestManager>();
        }
        instance.Show();
        return instance;
    }
    void OnTick()
    {
        if (chest != null)
        {
            return;
        }
        if (Session.gardenLevel == 0)
        {
            return;
        }
        var lastTime = SaveManager.mySaveData.LoadAdsPlayTime();
        // 1200 seconds is 20 minutes since the last ad; at level 0, or with a chest already out,
        // nothing spawns.
        if (GameTime.DateTimeDeleta2Sec(System.DateTime.Now, lastTime) > 1200)
        {

            var slots = Garden.instance.currentPage.slots;
            chest = slots.GetRandom().CreateChest();
        }
        
    }
}
