/*
 * Builds and runs one garden scene, either the player's own or a visited one, and exposes it
 * through the static instance. InitializeHome and InitializeVisit both go through Initialize.
 * Initialize recycles any previous garden, lays out pages, unlocks slots, and restores decorations
 * and planted flowers from GardenData, then spawns the player. Only the home path adds the elf,
 * star and chest managers. Slot queries flatten all pages into one page-then-slot list. Unlock
 * events from ControlManager add decorations, elves or extra slots, and Recycle tears everything
 * down and clears instance.
 */
using System.Collections.Generic;
using UnityEngine;

using ValsaNor;

public class Garden : MonoBehaviour
{
    /// <summary>
    /// Set in Initialize and cleared in Recycle. The managers' Create methods reach the garden
    /// through this field, so it must be set before they run.
    /// </summary>
    public static Garden instance;

    public Transform background0;
    public Transform background1;
    public Transform background2;
    public Transform background3;
    public Transform background1LeftBorder;
    public Transform background1RightBorder;
    public Transform background2LeftBorder;
    public Transform background2RightBorder;
    public Transform background3LeftBorder;
    public Transform background3RightBorder;

    public Transform playerAnchor;
    public Transform playerLeftBorder;
    public Transform playerRightBorder;
    public Transform visitPlayerAnchor;
    public Transform cloud0;
    public Transform cloud1;
    public Transform cloud2;
    public Transform cloud0Container;
    public Transform cloud1Container;
    public Transform cloud2Container;
    public Transform pageAnchor;
    public Transform cameraAnchor;
    public GameObject rainbow;
    public GameObject smallTree;
    public GameObject bigTree;
    public GameObject bird;

    /// <summary>
    /// Changed in place by the unlock methods and OnControlDataUpgraded, so it follows what the
    /// live scene shows.
    /// </summary>
    public GardenData gardenData;
    public VisitData visitData;
    public List<GardenPage> pages;
    public GardenPage currentPage;
    public ElfManager elfManager;
    public VisitManager visitManager;
    public VisitPlayerManager visitPlayerManager;
    public GardenStarManager starManager;
    public GardenChestManager chestManager;
    public GardenFlowerGoldManager goldManager;
    public GardenSlider slider;
    public Player player;

    /// <summary>
    /// Fired at the end of both initialize paths, once every manager for that mode exists.
    /// </summary>
    public GameEvent Changed = new GameEvent();

    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed garden stops receiving
        // unlock events.
        ControlManager.ControlDataUnlocked.AddListener(OnControlDataUnlocked);
        ControlManager.ControlDataUpgrade.AddListener(OnControlDataUpgraded);
    }

    void OnDestroy()
    {
        ControlManager.ControlDataUnlocked.RemoveListener(OnControlDataUnlocked);
        ControlManager.ControlDataUpgrade.RemoveListener(OnControlDataUpgraded);
    }

    /// <summary>
    /// ElfManager.Create runs after Initialize because it attaches itself through Garden.instance,
    /// which Initialize sets.
    /// </summary>
    public void InitializeHome(GardenData gardenData)
    {
        this.gardenData = gardenData;
        this.visitData = null;
        Initialize();
        elfManager = ElfManager.Create();

        visitManager = VisitManager.Create();
        starManager = GardenStarManager.Create();
        chestManager = GardenChestManager.Create();
        goldManager = GardenFlowerGoldManager.Create();
        slider = GardenSlider.Create();
        // Both slide directions only record which page is now current.
        slider.onPageSlideToLeft = OnPageSlide;
        slider.onPageSlideToRight = OnPageSlide;

        Changed.Invoke();
    }

    /// <summary>
    /// Takes the layout from the visited garden's data; visitData stays non-null, so IsMine returns
    /// false. The gold manager is created in visit mode.
    /// </summary>
    public void InitializeVisit(VisitData visitData)
    {
        this.gardenData = visitData.gardenData;
        this.visitData = visitData;
        Initialize();

        visitManager = VisitManager.Create();
        visitPlayerManager = VisitPlayerManager.Create();
        goldManager = GardenFlowerGoldManager.Create(true);
        slider = GardenSlider.Create();
        slider.onPageSlideToLeft = OnPageSlide;
        slider.onPageSlideToRight = OnPageSlide;

        Changed.Invoke();
    }

    private void Initialize()
    {
        // Only one garden lives at a time; the previous one is fully recycled before this one
        // takes its place.
        if (instance != null)
        {
            instance.Recycle();
        }
        instance = this;

        playerAnchor.localPosition = Vector3.zero;
        visitPlayerAnchor.localPosition = Vector3.zero;
        cloud0.SetParent(cloud0Container);
        cloud1.SetParent(cloud1Container);
        cloud2.SetParent(cloud2Container);

        pages = new List<GardenPage>();
        // Pages must exist before slots are unlocked or flowers planted, since both look slots up
        // across pages.
        for (int i = 0; i < gardenData.pageNumber; i ++)
        {
            CreatePage();
        }
        currentPage = pages[0];

        // Slots open in page-then-slot order. With slotNumber 11, all nine slots of page 0 and the
        // first two of page 1 open.
        for (int i = 0; i < gardenData.slotNumber; i ++)
        {
            GetNextLockedSlot().Unlock();
        }
        // Each decoration is hidden first and shown again only through its unlock method, which
        // also plays its reveal animation.
        rainbow.gameObject.SetActive(false);
        if (gardenData.hasRainbow)
        {
            UnlockRainbow();
        }
        bigTree.gameObject.SetActive(false);
        smallTree.gameObject.SetActive(false);
        if (gardenData.hasTree)
        {
            UnlockTree();
        }
        bird.gameObject.SetActive(false);
        if (gardenData.hasBird)
        {
            UnlockBird();
        }
        // The three planted lists are parallel: entry i holds a flower id together with its page
        // index and slot index.
        for (int i = 0; i < gardenData.plantedFlowerIds.Count; i ++)
        {
            string flowerId = gardenData.plantedFlowerIds[i];
            int pageIndex = gardenData.plantedPageIndex[i];
            int slotIndex = gardenData.plantedSlotIndex[i];
            GardenPageSlot slot = GetSlot(pageIndex, slotIndex);
            slot.PlantFlower(flowerId);
        }
        player = Player.Create(playerAnchor);
        player.Show(gardenData.playerData, gardenData.avatarData);
        player.dbAvatar.autoJump = true;
        player.onClick = OnClickPlayer;
        player.dbAvatar.faceRight = false;

        MainCamera.GetCamera().transform.position = cameraAnchor.position;
    }

    /// <summary>
    /// Recycles pages first, then each manager that this mode created (a visit leaves several of
    /// them null), then the player. Last, it returns this object to ResourceManager and clears
    /// instance.
    /// </summary>
    public void Recycle()
    {
        foreach (GardenPage page in pages)
        {
            page.Recycle();
        }
        if (elfManager != null)
        {
            elfManager.Recycle();
        }
        if (visitManager != null)
        {
            visitManager.Recycle();
        }
        if (visitPlayerManager != null)
        {
            visitPlayerManager.Recycle();
        }
        if (starManager != null)
        {
            starManager.Recycle();
        }
        if (chestManager != null)
        {
            chestManager.Recycle();
        }
        if (goldManager != null)
        {
            goldManager.Recycle();
        }
        if (slider != null)
        {
            slider.Recycle();
        }
        player.Recycle();

        ResourceManager.Recycle(this.gameObject);
        instance = null;
    }

    public static Garden Create()
    {
        return ResourceManager.Instantiate<Garden>("Prefab/Garden", "Garden", GameContainer.GetContainer());
    }

    public bool IsMine()
    { return visitData == null; }

    /// <summary>
    /// The x offset uses the count before the page is added, so page k sits at 18.9 × k, for
    /// example page 2 at 37.8.
    /// </summary>
    public void CreatePage()
    {
        GardenPage page = GardenPage.Create(pageAnchor);
        page.Show();
        page.transform.SetLocalPositionX(GardenPageParam.width * pages.Count);
        pages.Add(page);
    }

    public void OnPageSlide(int index)
    {
        currentPage = pages[index];
    }

    /// <summary>
    /// Opens the panel only in the player's own garden, and only once the garden level reaches the
    /// tutorial threshold.
    /// </summary>
    public void OnClickPlayer(Player player)
    {
        if (Session.gardenLevel < TutoManager.tryMakeupTutoLv)
        {
            return;
        }
        if (visitData != null)
        {
            return;
        }
        EyeAndMousePanel panel = EyeAndMousePanel.Create();
        panel.Show();
    }

    public GardenPageSlot GetSlot(int pageIndex, int slotIndex)
    {
        return pages[pageIndex].slots[slotIndex];
    }

    /// <summary>
    /// Returns the first locked slot in page-then-slot order, or null when every slot is unlocked.
    /// </summary>
    public GardenPageSlot GetNextLockedSlot()
    {
        List<GardenPageSlot> slots = GetSlots();
        foreach (GardenPageSlot slot in slots)
        {
            if (slot.locked)
            {
                return slot;
            }
        }
        return null;
    }

    public GardenPageSlot GetNextUnlockedSlot()
    {
        List<GardenPageSlot> slots = GetSlots();
        foreach (GardenPageSlot slot in slots)
        {
            if (!slot.locked)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every unlocked slot, planted or not; PlantToNextSlot makes the planted check
    /// itself.
    /// </summary>
    public List<GardenPageSlot> GetUnplantSlots()
    {
        List<GardenPageSlot> slots = new List<GardenPageSlot>();
        foreach (GardenPageSlot slot in GetSlots())
        {
            if (!slot.locked)
            {
                slots.Add(slot);
            }
        }
        return slots;
    }

    public List<GardenPageSlot> GetSlots()
    {
        List<GardenPageSlot> slots = new List<GardenPageSlot>();
        foreach (GardenPage page in pages)
        {
            foreach (GardenPageSlot slot in page.slots)
            {
                slots.Add(slot);
            }
        }
        return slots;
    }

    public int GetTotalSlotNumber()
    {
        return GetSlots().Count;
    }

    /// <summary>
    /// Turns a slot into a garden-wide index: page 1, local slot 2 gives 2 + 1 × 9 = 11. A slot
    /// found on no page also yields 0, the same as the very first slot.
    /// </summary>
    public int GetSlotNumber(GardenPageSlot slot)
    {
        for (int i = 0; i < pages.Count; i ++)
        {
            GardenPage page = pages[i];
            int index = page.slots.IndexOf(slot);
            if (index >= 0)
            {
                return index + i * GardenPageParam.slot;
            }
        }
        return 0;
    }

    public int GetUnlockedSlotNumber()
    {
        int count = 0;
        foreach (GardenPageSlot slot in GetSlots())
        {
            if (!slot.locked)
            {
                count ++;
            }
        }
        return count;
    }


    /// <summary>
    /// Collects the flower of each planted slot in page order. ElfManager and the gold manager pick
    /// random targets from this list.
    /// </summary>
    public List<Flower> GetPlantedFlowers()
    {
        List<Flower> flowers = new List<Flower>();
        foreach (GardenPageSlot slot in GetSlots())
        {
            if (slot.planted)
            {
                flowers.Add(slot.flower);
            }
        }
        return flowers;
    }

    /// <summary>
    /// Each unlock method records its flag in gardenData, activates the object and plays its reveal
    /// state on the garden's Animator.
    /// </summary>
    public void UnlockRainbow()
    {
        gardenData.hasRainbow = true;
        rainbow.SetActive(true);
        GetComponent<Animator>().Play("ShowRainbow");
    }

    public void UnlockTree()
    {
        gardenData.hasTree = true;
        smallTree.SetActive(true);
        bigTree.SetActive(true);
        GetComponent<Animator>().Play("ShowTree");
    }

    public void UnlockBird()
    {
        gardenData.hasBird = true;
        bird.SetActive(true);
        GetComponent<Animator>().Play("ShowBird");
    }

    /// <summary>
    /// Zooms the camera onto the target, and spawns a firework there when the zoom's completion
    /// callback runs.
    /// </summary>
    public void PlayRainbowCameraAnim()
    {
        CameraZoomAnim.Play(MainCamera.GetCamera(), 3.5f, rainbow.transform.position, () =>
        {
            PlayFirework(rainbow);
        });
    }

    public void PlayTreeCameraAnim()
    {
        CameraZoomAnim.Play(MainCamera.GetCamera(), 3.5f, bigTree.transform.position, () =>
        {

            PlayFirework(bigTree);
        });
    }

    public void PlayBirdCameraAnim()
    {
        // The zoom target sits 1.5 units below the bird itself.
        CameraZoomAnim.Play(MainCamera.GetCamera(), 3.5f, bird.transform.position + new Vector3(0, -1.5f, 0), () =>
        {
            PlayFirework(bird);
        });
    }

    /// <summary>
    /// Registers the elf kind, then spawns it on the first planted slot of the current page and
    /// zooms there. Returns false when that page has no planted slot or ElfManager.Add rejected the
    /// kind.
    /// </summary>
    public bool UnlockElf(string elfName)
    {
        elfManager.Add(elfName);
        for (int i = 0; i < currentPage.slots.Count; i ++)
        {
            GardenPageSlot slot = currentPage.slots[i];
            if (!slot.planted)
            {
                continue;
            }
            ElfData elfData = elfManager.GetElf(elfName);
            if (elfData == null)
            {
                Debuger.LogError(elfName + " not exist");
                return false;
            }
            Elf elf = slot.flower.CreateElf(elfData);
            CameraZoomAnim.Play(MainCamera.GetCamera(), 1.5f, elf.transform.position);
            return true;
        }
        return false;
    }

    private void PlayFirework(GameObject parent)
    {
        GameObject fireworkGO = ResourceManager.Instantiate("Prefab/Effect", "Firework", parent.transform);
        // The firework object is destroyed three seconds after it is created.
        Destroy(fireworkGO, 3);
    }

    public GardenPageSlot PlantToNextSlot(string flowerId)
    {
        List<GardenPageSlot> slots = GetUnplantSlots();
        for (int i = 0; i < slots.Count; i ++)
        {
            GardenPageSlot slot = slots[i];
            if (!slot.planted)
            {
                slot.PlantFlower(flowerId);
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Clears the first planted slot holding that flower id and returns it, or returns null if no
    /// slot holds it.
    /// </summary>
    public GardenPageSlot RetrieveFromNextSlot(string flowerId)
    {
        List<GardenPageSlot> slots = GetSlots();
        for (int i = 0; i < slots.Count; i ++)
        {
            GardenPageSlot slot = slots[i];
            if (slot.planted && slot.flowerId == flowerId)
            {
                slot.Recycle();
                return slot;
            }
        }
        return null;
    }

    public void RetrieveAllFlower()
    {
        List<GardenPageSlot> slots = GetSlots();
        for (int i = 0; i < slots.Count; i ++)
        {
            GardenPageSlot slot = slots[i];
            if (slot.planted)
            {
                slot.Recycle();
            }
        }
    }

    /// <summary>
    /// Rainbow, Tree and Bird unlocks close any open panels, then play their camera zoom and
    /// reveal. An Elf unlock closes the panels only when UnlockElf actually spawned an elf. Data
    /// that arrives at level 1 is also passed on as an upgrade, so it can open slots.
    /// </summary>
    private void OnControlDataUnlocked(ControlData data)
    {
        if (data is AbilityData)
        {
            AbilityData abilityData = data as AbilityData;
            if (abilityData.animName.Equals("Rainbow"))
            {
                if (ControlPanel.instance != null)
                {
                    ControlPanel.instance.Close();
                }
                if (UnlockAlertPanel.instance != null)
                {
                    UnlockAlertPanel.instance.Close();
                }
                PlayRainbowCameraAnim();
                UnlockRainbow();
                Debug.LogError("play rainbow");
            }
            else if (abilityData.animName.Equals("Tree"))
            {
                if (ControlPanel.instance != null)
                {
                    ControlPanel.instance.Close();
                }
                if (UnlockAlertPanel.instance != null)
                {
                    UnlockAlertPanel.instance.Close();
                }
                PlayTreeCameraAnim();
                UnlockTree();
                Debug.LogError("play tree");
            }
            else if (abilityData.animName.Equals("Bird"))
            {
                if (ControlPanel.instance != null)
                {
                    ControlPanel.instance.Close();
                }
                if (UnlockAlertPanel.instance != null)
                {
                    UnlockAlertPanel.instance.Close();
                }
                PlayBirdCameraAnim();
                UnlockBird();
                Debug.LogError("play bird");
            }
            else if (abilityData.animType.Equals("Elf") && UnlockElf(abilityData.animName))
            {
                if (ControlPanel.instance != null)
                {
                    ControlPanel.instance.Close();
                }
                if (UnlockAlertPanel.instance != null)
                {
                    UnlockAlertPanel.instance.Close();
                }
            }
            if (data.GetLevel() == 1)
            {
                OnControlDataUpgraded(data);
            }
        }
    }

    /// <summary>
    /// Only level 1 with a positive unlockPos adds slots. Example: slotNumber 8 plus unlockPos 3
    /// gives 11, and pageNumber becomes ceil(11 / 9) + 1 = 3. One page is then created if two
    /// exist, the slider's InitAction reruns after the pages are added, and three locked slots
    /// open.
    /// </summary>
    private void OnControlDataUpgraded(ControlData data)
    {
        if (!(data is AbilityData))
        {
            return;
        }
        AbilityData abilityData = data as AbilityData;
        if (data.GetLevel() == 1 && abilityData.unlockPos > 0)
        {
            gardenData.slotNumber += abilityData.unlockPos;
            gardenData.pageNumber = Mathf.CeilToInt(gardenData.slotNumber / (float)GardenPageParam.slot) + 1;
            while (gardenData.pageNumber > pages.Count)
            {
                CreatePage();
            }
            slider.InitAction();
            for (int i = 0; i < abilityData.unlockPos; i ++)
            {
                GetNextLockedSlot().Unlock();
            }
        }
    }
}
