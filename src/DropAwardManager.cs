/*
 * Timers that spawn falling diamond and gold pickups during a minigame, and credit each pickup's
 * award to the shared minigame result when it is clicked. A manager is added as a component with
 * Create, started with Begin, and ticks in Update while not paused. Spawn positions come from the
 * drop range held by the active MinigameManager.instance. The diamond manager drops a single
 * pickup per Begin, while the gold manager keeps dropping on a fresh random interval.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using ValsaNor;

public class DropAwardManager : MonoBehaviour
{
    protected bool pause = false;

    public void Pause()
    {
        pause = true;
    }
    public void Unpause()
    {
        pause = false;
    }
    /// <summary>
    /// Destroys only this component; the GameObject it was added to stays.
    /// </summary>
    public void Recylce()
    {
        UnityEngine.Object.Destroy(this);
    }
    public static T Create<T>(GameObject parent) where T : DropAwardManager
    {
        return parent.AddComponent<T>();
    }
    public Vector3 GetDropPosition()
    {
        // Random.Range on floats can return either border, so x lies anywhere in [minDropX,
        // maxDropX]; y and z are fixed.
        var dropX = UnityEngine.Random.Range(MinigameManager.instance.minDropX, MinigameManager.instance.maxDropX);
        var dropY = MinigameManager.instance.dropY;
        var dropZ = MinigameManager.instance.dropZ;
        return new Vector3(dropX, dropY, dropZ);
    }
}
public class DropDiamondManager : DropAwardManager
{
    public bool began = false;
    public float minDuration = 0f;
    public float maxDuration = 0f;

    public double award = 0f;

    public bool droped = false;
    public float timer = 0f;

    public void Begin()
    {
        began = true;

        minDuration = 5f;
        maxDuration = 40f;

        // A non-zero award set before Begin is kept; only zero is replaced by the configured
        // value.
        if (award.Equals(0.0))
        {
            award = ConfigHelper.GetManager<AwardConfigManager>().GetDropDiamond();
        }
        droped = false;
        // This is a single countdown of 5 to 40 seconds; after it fires, droped stays true and
        // nothing more drops until Begin runs again.
        timer = UnityEngine.Random.Range(minDuration, maxDuration);
    }
    public void Update()
    {
        if (pause)
        {
            return;
        }
        if (!began)
        {
            return;
        }

        if (droped)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer > 0f)
        {
            return;
        }
        droped = true;

        var position = GetDropPosition();

        var dropDiamond = DropDiamond.Create();
        SoundManager.PlayEffect("DropClip", 1f);
        dropDiamond.transform.position = position;
        dropDiamond.onClick = OnClickDropDiamond;
    }
    public void OnClickDropDiamond(DropAward dropReward)
    {
        // The double award is truncated when added, so 2.7 counts as 2.
        MinigameManager.instance.minigameResult.dropDiamond += (int)this.award;
        var iconFadeOutHUD = IconFadeOutHUD.CreateDiamond(award);

        // Places the HUD 1.25 units to the right of the clicked pickup but keeps the HUD's own z.
        var position = dropReward.transform.position + new Vector3(1.25f, 0f, 0f);
        position.z = iconFadeOutHUD.transform.position.z ;
        iconFadeOutHUD.transform.position = position;
        SoundManager.PlayEffect("CurrentClip", 1f);
    }
}
public class DropGoldManager : DropAwardManager
{
    public bool began = false;
    public float minDuration = 0f;
    public float maxDuration = 0f;

    public double award = 0f;

    public float timer = 0f;

    public void Begin()
    {
        began = true;

        minDuration = 3f;
        maxDuration = 6f;

        award = ConfigHelper.GetManager<AwardConfigManager>().GetDropGold();
        // Unlike diamonds, the award is fetched again on every Begin and raised to at least 1.
        if (award < 1.0)
        {
            award = 1f;

        }
        ResetTimer();
    }
    public void Update()
    {
        if (pause)
        {
            return;
        }
        if (!began)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer > 0f)
        {
            return;
        }
        // The next interval of 3 to 6 seconds starts before the spawn, so drops repeat for as long
        // as the manager runs unpaused.
        ResetTimer();

        var position = GetDropPosition();

        var dropGold = DropGold.Create();
        SoundManager.PlayEffect("DropClip", 1f);
        dropGold.transform.position = position;
        dropGold.onClick = OnClickDropGold;
    }
    public void ResetTimer()
    {
        timer = UnityEngine.Random.Range(minDuration, maxDuration);
    }
    public void OnClickDropGold(DropAward dropReward)
    {
        MinigameManager.instance.minigameResult.dropGold += (int)this.award;
        var iconFadeOutHUD = IconFadeOutHUD.CreateGold(award);

        var position = dropReward.transform.position + new Vector3(1.25f, 0f, 0f);
        position.z = iconFadeOutHUD.transform.position.z ;
        iconFadeOutHUD.transform.position = position;
        SoundManager.PlayEffect("CurrentClip", 1f);

    }

}
