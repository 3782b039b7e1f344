/*
 * A garden slot with a lock state, a planted flag and optional star or chest pop-ups. Awake finds
 * its lock sprite, label and pop anchor by child path and starts the slot locked. Lock and Unlock
 * keep the flag and the lock sprite in step. PlantFlower and Recycle keep planted in step with the
 * base class, and Recycle also disposes of any star or chest.
 */
using UnityEngine;

public class GardenPageSlot : GardenSlot
{
    public TextMesh lockText;
    public Transform popAnchor;
    public SpriteRenderer lockSprite;
    public bool locked;
    public bool planted;
    public GardenStar star;
    public GardenChest chest;

    public override void Awake()
    {
        base.Awake();
        lockText = transform.Find("$LockSprite/$LockText").GetComponent<TextMesh>();
        popAnchor = transform.Find("$PopAnchor");
        lockSprite = transform.Find("$LockSprite").GetComponent<SpriteRenderer>();

        locked = true;
    }

    public override void Recycle()
    {
        base.Recycle();
        planted = false;
        if (star != null)
        {
            star.Recycle();
        }
        star = null;
        if (chest != null)
        {
            chest.Recycle();
        }
        chest = null;
    }

    public override void PlantFlower(string id)
    {
        base.PlantFlower(id);
        planted = true;
    }

    public GardenStar CreateStar()
    {
        int siblingIndex = transform.GetSiblingIndex();
        // Sibling indices 3 and 8 get the alternate form: here it is the flag passed to
        // GardenStar.Create, and for chests it is the "PanelShowLeft" animation.
        star = GardenStar.Create(popAnchor, siblingIndex == 3 || siblingIndex == 8);
        return star;
    }

    public GardenChest CreateChest()
    {
        int siblingIndex = transform.GetSiblingIndex();
        chest = GardenChest.Create(popAnchor);
        if (siblingIndex == 3 || siblingIndex == 8)
        {
            chest.GetComponent<Animator>().Play("PanelShowLeft");
        }
        return chest;
    }

    public void Lock()
    {
        locked = true;
        lockSprite.gameObject.SetActive(true);
    }

    public void Unlock()
    {
        locked = false;
        lockSprite.gameObject.SetActive(false);
    }
}
