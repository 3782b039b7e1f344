/*
 * Keeps a name-keyed set of unlocked elf kinds and from time to time spawns one on a random
 * planted flower. Awake fills the set from ControlManager's list, and Add filters and classifies
 * each entry. Update counts down a random 5 to 30 second timer, then picks a random kind and a
 * random flower. Create attaches the component to the current garden and primes the timer, so it
 * needs Garden.instance to be set first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ValsaNor;

public class ElfManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by animName: GetElf reads it by key, and Update picks from it by index.
    /// </summary>
    private DictList<string, ElfData> availableDatas = new DictList<string, ElfData>();
    private List<Elf> elves = new List<Elf>();
    private float timer;
    private float minDuration;
    private float maxDuration;

    void Awake()
    {
        List<AbilityData> abilityDatas = ControlManager.GetElfList();
        for (int i = 0; i < abilityDatas.Count; i ++)
        {
            Add(abilityDatas[i]);
        }
    }

    /// <summary>
    /// Returns null and stores nothing when the data is null, still at level 0, or has an empty
    /// animType. Otherwise the new record is stored under its animName.
    /// </summary>
    public ElfData Add(AbilityData data)
    {
        if (data == null)
        {
            return null;
        }
        if (data.GetLevel() == 0)
        {
            return null;
        }
        if (StringUtil.Empty(data.animType))
        {
            return null;
        }
        string name = data.animName;
        ElfData elfData = new ElfData();
		// Beetle is tested before Bee because "Beetle" contains "Bee". A name that matches none of
		// the four keeps the enum default, Bee.
		if(name.Contains(Elf.Type.Dragonfly.ToString())){
			elfData.type = Elf.Type.Dragonfly;
		}else if(name.Contains(Elf.Type.Beetle.ToString())){
			elfData.type = Elf.Type.Beetle;
		}else if(name.Contains(Elf.Type.Bee.ToString())){
			elfData.type = Elf.Type.Bee;
		}else if(name.Contains(Elf.Type.Butterfly.ToString())){
			elfData.type = Elf.Type.Butterfly;
		}

        elfData.name = name;
        availableDatas.Add(name, elfData);
        return elfData;
    }

    public ElfData Add(string anim)
    {
        return Add(ControlManager.GetElf(anim));
    }

    public ElfData GetElf(string anim)
    {
        return availableDatas.GetValueByKey(anim);
    }

    public void Recycle()
    {
        Destroy(this);
    }

    public static ElfManager Create()
    {
        ElfManager elfManager = Garden.instance.gameObject.AddComponent<ElfManager>();
        elfManager.ResetCreateTimer();
        return elfManager;
    }

    void Update()
    {
        if (availableDatas.Count == 0)
        {
            return;
        }
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            // The timer is reset before the flower check, so a garden with no flowers waits a
            // whole new interval rather than retrying next frame.
            ResetCreateTimer();
            List<Flower> plantFlowers = Garden.instance.GetPlantedFlowers();
            if (plantFlowers.Count == 0)
            {
                return;
            }
            ElfData elfData = availableDatas.GetValueByIndex(Random.Range(0, availableDatas.Count));
            Elf elf = plantFlowers.GetRandom().CreateElf(elfData);
            elves.Add(elf);
        }
    }

    public void ResetCreateTimer()
    {
        minDuration = 5;
        maxDuration = 30;
        timer = Random.Range(minDuration, maxDuration);
    }
}
