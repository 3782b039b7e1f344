/*
 * One horizontally placed page of garden slots that turns short taps into clicks on garden
 * objects. Pointer down resets a timer that Update advances, and a release within 0.25 seconds
 * counts as a tap and raycasts under the mouse. The onPointerDown and onPointerUp callbacks fire
 * on every press. The raycast picks one target by priority among gold, chests, stars, flowers and
 * slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using ValsaNor;
using UnityEngine.Events;

public class GardenPage : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public List<GardenPageSlot> slots;
    public float pointerDownTimer;
    public System.Action onPointerDown;
    public System.Action onPointerUp;

    /// <summary>
    /// Resets the tap timer and sets every slot's lock label to the localized sign text.
    /// </summary>
    public void Show()
    {
        pointerDownTimer = 0;
        foreach (GardenPageSlot slot in slots)
        {
            slot.lockText.text = Language.GetStr("Object", "SlotSign");
        }
    }

    /// <summary>
    /// Each slot is locked and cleared before the page goes back to ResourceManager, so the page
    /// returns with every slot locked and empty.
    /// </summary>
    public void Recycle()
    {
        foreach (GardenPageSlot slot in slots)
        {
            slot.Lock();
            slot.Recycle();
        }
        ResourceManager.Recycle(gameObject);
    }

    public static GardenPage Create(Transform parent)
    {
        return ResourceManager.Instantiate<GardenPage>("Prefab/Garden", "GardenPage", parent);
    }

    public void Update()
    {
        pointerDownTimer += Time.deltaTime;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTimer = 0;
        if (onPointerDown == null)
        {
            return;
        }
        onPointerDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointerDownTimer < 0.25f)
        {
            RaycastAll();
        }
        if (onPointerUp == null)
        {
            return;
        }
        onPointerUp();
    }

    public void RaycastAll()
    {
        Ray ray = MainCamera.GetCamera().ScreenPointToRay(Input.mousePosition);
        // Returns every collider along the ray, not only the nearest, so overlapping objects can
        // all be found.
        RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction, Mathf.Infinity);
        GardenStar star = null;
        GardenChest chest = null;
        GardenPageSlot slot = null;
        Flower flower = null;
        FlowerGold goldCoin = null;
        foreach (RaycastHit2D hit in hits)
        {
            // For each component type, only the first hit that carries it is kept.
            if (slot == null)
            {
                slot = hit.collider.GetComponent<GardenPageSlot>();
            }
            if (star == null)
            {
                star = hit.collider.GetComponent<GardenStar>();
            }
            if (chest == null)
            {
                chest = hit.collider.GetComponent<GardenChest>();
            }
            if (flower == null)
            {
                flower = hit.collider.GetComponent<Flower>();
            }
            if (goldCoin == null)
            {
                goldCoin = hit.collider.GetComponent<FlowerGold>();
            }
        }

        // Gold wins over chest, chest over star, star over flower, and flower over slot; only the
        // first match acts.
        if (goldCoin != null)
        {
            goldCoin.OnClick();
            return;
        }
        if (chest != null)
        {
            chest.OnClick();
            return;
        }
        if (star != null)
        {
            star.OnClick();
            return;
        }
        // Flowers and slots respond only in the player's own garden; on a visit, taps on them do
        // nothing.
        if (flower != null && Garden.instance.visitData == null)
        {
            FlowerManagePanel.Create();
            FlowerData data = ConfigHelper.GetManager<FlowerManager>().GetData(flower.id);
            FlowerDetailPanel panel = FlowerDetailPanel.Create();
            panel.Show(data);
            return;
        }
        if (slot != null && Garden.instance.visitData == null)
        {
            // A locked slot shows a toast and plays an error sound. An unlocked slot opens the
            // manage panel, plus a detail panel when it is planted.
            if (slot.locked)
            {
                Toast.Show(Language.GetStr("Common", "UnlockSlot"));
                SoundManager.PlayEffect("ErrorClip", 1f);
            }
            else
            {
                FlowerManagePanel.Create();

                if (slot.planted)
                {
                    string flowerId = slot.flowerId;
                    FlowerData data = ConfigHelper.GetManager<FlowerManager>().GetData(flowerId);
                    FlowerDetailPanel panel = FlowerDetailPanel.Create();
                    panel.Show(data);
                }

                SoundManager.PlayEffect("BubbleClip", 1f);
            }

            return;
        }
    }
}
