/*
 * Drives one flower in the scene: Create instantiates it, Show picks its sprite by id, and the
 * Play methods start effects and Animator states. Spawned children such as the elf, gold reward
 * and snow are kept in fields so that Recycle can return them before the flower itself goes to
 * ResourceManager. The fade callbacks are one-shot. Clicking a spawned FlowerGold credits its
 * coins, sends a copy of the award flying and raises the FlowerCoin achievement.
 */
using ValsaNor;
using System;
using UnityEngine;

public class Flower : MonoBehaviour
{
    public Transform elfAnchor;
    public Transform goldAnchor;
    public Transform flashAnchor;
    public Transform snowAnchor;
    public Transform operatorAnchor;
    public Transform scoreHUDAnchor;

    public SpriteRenderer flowerSpriteRenderer;
    public SpriteRenderer shadowSpriteRenderer;

    public string id;

    public Elf elf;                             //小精灵
    public FlowerGold flowerGold;               //结算报酬
    public GameObject snow;                     //下雪动画
    public Action<Flower> onFadeIn;
    public Action<Flower> onFadeOut;

    public void Show(string id)
    {
        this.id = id;
        FlowerUtil.GetSprite(flowerSpriteRenderer, id);
    }

    public void Recycle()
    {
        if (snow != null)
            RecycleSnow();
        if (elf != null)
            elf.Recycle();
        elf = null;
        if (flowerGold != null)
            flowerGold.Recycle();
        flowerGold = null;
        // Children under operatorAnchor are destroyed outright, walking from the last index down,
        // while the flower itself goes through ResourceManager.Recycle.
        int childCount = operatorAnchor.childCount;
        for (int i = childCount - 1; i >= 0; i--)
            Destroy(operatorAnchor.GetChild(i).gameObject);
        // The handlers are cleared so that none set during this use fires during a later one.
        onFadeIn = null;
        onFadeOut = null;
        ResourceManager.Recycle(gameObject);
    }

    public static Flower Create(Transform parent)
    {
        return ResourceManager.Instantiate<Flower>("Prefab/Flower", "Flower", parent);
    }

    public void PlaySnow()
    {
        snow = ResourceManager.Instantiate("Prefab/Flower", "Snow", snowAnchor);
    }

    public void RecycleSnow()
    {
        ResourceManager.Recycle(snow);
        snow = null;
    }

    public void PlayFlash()
    {
        GameObject go = ResourceManager.Instantiate("Prefab/Flower", "Flash", flashAnchor);
        // Detaching the flash keeps it at the world position where it spawned, so it does not
        // follow the flower when the flower later moves or is recycled.
        go.transform.SetParent(null);
    }

    public void PlayRed()
    {
        // Play with layer 1 and normalized time 0 restarts the state from its beginning; the fade
        // states use the same layer.
        GetComponent<Animator>().Play("Red", 1, 0);
    }

    public void PlayFadeIn()
    {
        // Both renderers stay hidden until the DelayCall with argument 1 runs, while the FadeIn
        // state starts at once.
        flowerSpriteRenderer.gameObject.SetActive(false);
        shadowSpriteRenderer.gameObject.SetActive(false);
        DelayCall.Call(() => 
        {
            flowerSpriteRenderer.gameObject.SetActive(true);
            shadowSpriteRenderer.gameObject.SetActive(true);
        }, 1);
        GetComponent<Animator>().Play("FadeIn", 1, 0);
    }

    public void PlayFadeOut()
    {
        GetComponent<Animator>().Play("FadeOut", 1, 0);
    }

    public void OnFadeIn()
    {
        // After the handler runs it is cleared, so a repeat call does nothing until a new handler
        // is assigned.
        if (onFadeIn == null)
            return;
        onFadeIn(this);
        onFadeIn = null;
    }

    public void OnFadeOut()
    {
        // Snow is recycled on every fade-out, even when no handler is set.
        if (snow != null)
            RecycleSnow();
        if (onFadeOut == null)
            return;
        onFadeOut(this);
        onFadeOut = null;
    }

    public Elf CreateElf(ElfData elfData)
    {
        elf = Elf.Create(elfData, elfAnchor);
        return elf;
    }

    public FlowerGold CreateGold(double gold)
    {
        flowerGold = FlowerGold.Create(goldAnchor, gold);
        flowerGold.onClick = OnClickFlowerGold;
        return flowerGold;
    }

    private void OnClickFlowerGold()
    {
        PlayFlash();
        SoundManager.PlayEffect("CurrentClip", 1f);
        double gold = flowerGold.gold;

        // The reward is credited when the gold is clicked, and its handler and flowerGold are
        // cleared so a second click cannot pay again.
        IconFadeOutHUD fadeOut = IconFadeOutHUD.CreateGold(gold);
        fadeOut.transform.position = flowerGold.award.transform.position;

        // The award is cloned so that the copy can fly off through FlowerGoldAnim while the
        // original stays with the FlowerGold.
        GameObject award = Instantiate(flowerGold.award);
        award.transform.position = flowerGold.award.transform.position;
        FlowerGoldAnim.Create(award);

        flowerGold.onClick = null;
        flowerGold = null;
        Session.myUserData.AddCoin(gold);
        // The achievement rises by 1 per click, whatever the gold amount.
        ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.FlowerCoin, 1);
    }
}
