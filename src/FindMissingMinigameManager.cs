/*
 * Runs the memory round: flowers are planted in nine shuffled slots, shown for a while, faded out,
 * and brought back without one of them, and the player must click the box with the missing
 * flower's id. RefreshRound builds the layout. Update then counts 2.5 s before fading everything
 * out, and 1 s more before fading in all but correctFlower and loading the boxes; the first wrong
 * flower's fade-in marks the round ready. A correct click fades the missing flower back in, then
 * fades all flowers out, recycles them and refreshes the round through the onFadeIn and onFadeOut
 * callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValsaNor;

public class FindMissingMinigameManager : MinigameManager
{
    public static FindMissingMinigameManager m_instance;
    public static FindMissingMinigameManager instance
    {
        get { return m_instance; }
        set
        {
            MinigameManager.instance = value;
            m_instance = value;
        }
    }

    public SimpleBoxMinigamePanel m_minigamePanel;
    public SimpleBoxMinigamePanel minigamePanel
    {
        get { return m_minigamePanel; }
        set
        {
            base.minigamePanel = value;
            m_minigamePanel = value;
        }
    }

    public int correctScore = 0;
    public bool isRoundReady = false;

    public bool hadFadeOut = false;
    public float fadeOutTimer = 0f;
    public float fadeOutLength = 0f;

    public bool hadFadeIn = false;
    public float fadeInTimer = 0f;
    public float fadeInLength = 0f;


    public List<string> availableFlowerIds;
    public List<string> plantFlowerIds;
    public List<string> buttonFlowerIds;

    public List<Flower> wrongFlowers;
    public Flower correctFlower;


    public Action onRoundReady;

    public override void Enter()
    {
        // This also sets MinigameManager.instance, so the drop managers read the drop borders set
        // below.
        instance = this;
        base.Enter();

        minigamePanel.gameDescriptionTxt.text = Language.GetStr("UI", "D_FindMissingGameDesc");

        minDropX = minigameBackground.leftBorder.position.x;
        maxDropX = minigameBackground.rightBorder.position.x;
        dropY = minigameBackground.leftBorder.position.y;
        dropZ = minigameBackground.leftBorder.position.z;

        availableFlowerIds = ConfigHelper.GetManager<FlowerManager>().GetOwnedIds();

        correctScore = 60;

        fadeOutTimer = 0f;
        fadeOutLength = 2.5f;

        fadeInTimer = 0f;
        fadeInLength = 1f;

    }
    public override void CreatePanel()
    {
        minigamePanel = SimpleBoxMinigamePanel.Create();
        minigamePanel.Show();
    }

    public static FindMissingMinigameManager Create()
    {
        var gameObject = new GameObject("FindMissingMinigameManager");
        return gameObject.AddComponent<FindMissingMinigameManager>();

    }
    public override void OnPrepareTextFinish()
    {
        base.OnPrepareTextFinish();
        RefreshRound();
    }

    public void RefreshRound()
    {
        // The int Range excludes its max, e.g. six owned ids give 3 to 5 ids for the round.
        var plantCount = UnityEngine.Random.Range(3, availableFlowerIds.Count);

        var shuffledFlowerIds = availableFlowerIds.Shuffle();

        plantFlowerIds = new List<string>();
        for(var i = 0;i < plantCount;i ++)
        {
            plantFlowerIds.Add(shuffledFlowerIds[i]);
        }
        // A pending award id is put first, so it is planted in the first shuffled slot.
        if (minigameResult.HasAwardFlower())
        {
            plantFlowerIds.Insert(0, minigameResult.awardFlowerId);
        }
        var slotIndices = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        slotIndices = slotIndices.Shuffle();

        wrongFlowers = new List<Flower>();
        var needAd = false;
        // The first three shuffled slots each show a distinct id, with the award flower first when
        // one is pending.
        for (var i = 0; i < 3; i++)
        {
            var slot = minigameBackground.slots[slotIndices[i]];
            var flowerId = plantFlowerIds[i];
            slot.PlantFlower(flowerId);
            slot.flower.PlayFadeIn();

            if (ConfigHelper.GetManager<FlowerManager>().HasOwn(flowerId) == false && needAd == false)
            {
                needAd = true;
                slot.flower.PlaySnow();
            }

            wrongFlowers.Add(slot.flower);
        }
        // The remaining six slots draw from this copy, which has the first occurrence of the award
        // id removed, so repeats come from the other round ids.
        var copyOfPlantFlowers = new List<string>(plantFlowerIds);


        if (minigameResult.HasAwardFlower())
        {
            copyOfPlantFlowers.Remove(minigameResult.awardFlowerId);
        }
        for (var i = 3; i < slotIndices.Count; i++)
        {
            var slot = minigameBackground.slots[slotIndices[i]];
            var flowerId = copyOfPlantFlowers.GetRandom();
            slot.PlantFlower(flowerId);
            slot.flower.PlayFadeIn();
            wrongFlowers.Add(slot.flower);

        }
        //choose correct flower
        correctFlower = minigameBackground.slots.GetRandom().flower;
        // Removed from wrongFlowers so the fade-in after the hide phase skips it, making it the
        // missing flower.
        wrongFlowers.Remove(correctFlower);

        //choose boxed flowers
        buttonFlowerIds = new List<string>();
        // The box list starts with the missing id and adds up to two other round ids, skipping the
        // missing one; e.g. ids [A, B, C, D] with C missing give [C, A, B] before shuffling.
        buttonFlowerIds.Add(correctFlower.id);

        foreach(var flowerId in plantFlowerIds)
        {
            if(flowerId == correctFlower.id)
            {
                continue;
            }
            buttonFlowerIds.Add(flowerId);

            if(buttonFlowerIds.Count == 3)
            {
                break;
            }
        }

        buttonFlowerIds = buttonFlowerIds.Shuffle();


        // Resetting these flags and timers restarts the show, hide and reveal cycle that Update
        // runs for the new layout.
        isRoundReady = false;

        hadFadeOut = false;
        hadFadeIn = false;
        fadeOutTimer = 0f;
        fadeInTimer = 0f;
    }


    public void OnClickBox(MinigameBox box)
    {
        if (!isGameBegin)
        {
            return;
        }
        if (hasPenalty)
        {
            return;
        }
        // isRoundReady stays false from RefreshRound until the wrong flowers finish fading in, so
        // the boxes can't be answered during the show phase.
        if(isRoundReady == false)
        {
            return;
        }
        if(box.flowerId == correctFlower.id)
        {
            var simpleFadeOutHUD = SimpleFadeOutHUD.CreateNumber(correctScore);
            simpleFadeOutHUD.transform.position = correctFlower.scoreHUDAnchor.transform.position;

            correctFlower.PlayFlash();
            // Fading the missing flower back in shows the answer; its onFadeIn then starts the
            // fade-out of every flower.
            correctFlower.PlayFadeIn();
            correctFlower.onFadeIn = OnCorrectFlowerFadeIn;

            minigamePanel.ContainerFadeOut();
            AddScore(correctScore);
            SoundManager.PlayEffect("FlowerClip", 1f);
        }
        else
        {
            box.PlayWrong();
            TakePenalty();
            SoundManager.PlayEffect("ErrorClip", 1f);
        }
    }

    public void OnWrongFlowerFadeIn(Flower flower)
    {
        isRoundReady = true;

        if(onRoundReady != null)
        {
            onRoundReady();
        }
    }

    /// <summary>
    /// Only the correct flower's fade-out callback is set, so recycling and RefreshRound run once.
    /// </summary>
    public void OnCorrectFlowerFadeIn(Flower flower)
    {
        correctFlower.PlayFadeOut();
        correctFlower.onFadeOut = OnCorrectFlowerFadeOut;
        foreach (var wrongFlower in wrongFlowers)
        {
            wrongFlower.PlayFadeOut();
        }
    }
    public void OnCorrectFlowerFadeOut(Flower flower)
    {
        ResourceManager.Recycle(correctFlower.gameObject);
        foreach (var wrongFlower in wrongFlowers)
        {
            ResourceManager.Recycle(wrongFlower.gameObject);
        }
        RefreshRound();
    }

    public void Update()
    {
        if (!isGameBegin)
        {
            return;
        }
        if (isGamePause)
        {
            return;
        }
        if (isGameOver)
        {
            return;
        }
        UpdateGameTimer();
        UpdatePenaltyTimer();
        UpdateFadeOut();
        UpdateFadeIn();
   
    }
    public void UpdateFadeOut()
    {
        if(hadFadeOut)
        {
            return;
        }
        // Counts from the round start while the game runs; at 2.5 s the correct flower and every
        // wrong flower start fading out.
        fadeOutTimer += Time.deltaTime;
        if(fadeOutTimer < fadeOutLength)
        {
            return;
        }
        hadFadeOut = true;
        correctFlower.PlayFadeOut();
        foreach (var wrongFlower in wrongFlowers)
        {
            wrongFlower.PlayFadeOut();
        }
    }
    public void UpdateFadeIn()
    {
        // Waits for the fade-out step, then 1 s later fades in only the wrong flowers and shows
        // the boxes.
        if(hadFadeOut == false)
        {
            return;
        }
        if(hadFadeIn)
        {
            return;
        }
        fadeInTimer += Time.deltaTime;
        if(fadeInTimer < fadeInLength)
        {
            return;
        }
        hadFadeIn = true;

        foreach (var wrongFlower in wrongFlowers)
        {
            wrongFlower.PlayFadeIn();
        }
        // Only wrongFlowers[0] reports its fade-in, and that report is what makes the round
        // clickable.
        wrongFlowers[0].onFadeIn = OnWrongFlowerFadeIn;

        minigamePanel.Reload(buttonFlowerIds, OnClickBox);
        minigamePanel.ContainerFadeIn();
    }

    public MinigameBox GetCorrectBox()
    {
        // Returns the first box showing the missing id, or null when none does.
        for (var i = 0; i < minigamePanel.minigameBoxes.Count; i++)
        {
            var box = minigamePanel.minigameBoxes[i];
            if (box.flowerId == correctFlower.id)
            {
                return box;
            }
        }
        return null;
    }

}
