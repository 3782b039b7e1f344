/*
 * Runs the odd-one-out round: slots are planted with two majority groups and a single odd flower,
 * and the player must click the box showing the odd flower's id. RefreshRound builds a round after
 * the intro text finishes, OnClickBox scores or penalizes, and CleanRound fades everything out.
 * The correct flower's fade-out callback then recycles all flowers and starts the next round.
 * isRoundReady blocks clicks between CleanRound and the next RefreshRound. Enter copies the drop
 * borders from the background so the drop managers can read them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValsaNor;

public class FindDifferentMinigameManager : MinigameManager
{
    public static FindDifferentMinigameManager m_instance;
    public static FindDifferentMinigameManager instance
    {
        get { return m_instance; }
        // Setting instance also sets MinigameManager.instance, so code using the base singleton
        // reaches this manager.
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
        // Keeps the base panel field and the typed field pointing at the same panel.
        set
        {
            base.minigamePanel = value;
            m_minigamePanel = value;
        }
    }

    public int correctScore = 0;

    public bool isRoundReady = false;
    public List<string> availableFlowerIds;
    public List<Flower> wrongFlowers;
    public Flower correctFlower;

    public Action onRoundReady;

    public override void Enter()
    {
        // Assigned before base.Enter so MinigameManager.instance already points here while it
        // runs; minigamePanel is read right after, so it must be set by then.
        instance = this;
        base.Enter();

        minigamePanel.gameDescriptionTxt.text = Language.GetStr("UI", "D_DescC");

        minDropX = minigameBackground.leftBorder.position.x;
        maxDropX = minigameBackground.rightBorder.position.x;
        dropY = minigameBackground.leftBorder.position.y;
        dropZ = minigameBackground.leftBorder.position.z;

        correctScore = 40;
        isRoundReady = false;

        // These are the ids the player owns, the pool each round shuffles and draws from.
        availableFlowerIds = ConfigHelper.GetManager<FlowerManager>().GetOwnedIds();
    }
    public override void CreatePanel()
    {
        minigamePanel = SimpleBoxMinigamePanel.Create();
        minigamePanel.Show();
    }

    public static FindDifferentMinigameManager Create()
    {
        var gameObject = new GameObject("FindDifferentMinigameManager");
        return gameObject.AddComponent<FindDifferentMinigameManager>();

    }
    public override void OnPrepareTextFinish()
    {
        base.OnPrepareTextFinish();
        RefreshRound();
    }

    public void RefreshRound()
    {
        var candidateIds = availableFlowerIds.Shuffle();

        var groupFlowerIds = new List<string>();
        var oddIdIndex = 1;

        // Tops the pool up with distinct random configured ids until there are at least two, e.g.
        // one owned id plus one random id.
        while (candidateIds.Count < 2)
        {
            var id = ConfigHelper.GetManager<FlowerManager>().GetRandomData().id;
            if (candidateIds.Contains(id))
            {
                continue;   
            }
            candidateIds.Add(id);
        }
        // With only two ids, both majority groups share candidateIds[0] and the odd flower is
        // candidateIds[1]; otherwise two different majority flowers are used and index 2 is the odd one.
        if (candidateIds.Count == 2)
        {
            groupFlowerIds.Add(candidateIds[0]);
            groupFlowerIds.Add(candidateIds[0]);
        }
        else
        {
            groupFlowerIds.Add(candidateIds[0]);
            groupFlowerIds.Add(candidateIds[1]);
            oddIdIndex = 2;
        }

        // A pending award flower not already used becomes the odd flower in place of
        // candidateIds[oddIdIndex].
        if (minigameResult.HasAwardFlower() && !groupFlowerIds.Contains(minigameResult.awardFlowerId))
        {
            groupFlowerIds.Add(minigameResult.awardFlowerId);
        }
        else
        {
            groupFlowerIds.Add(candidateIds[oddIdIndex]);
        }

        // With more than two ids the order is shuffled, so any of the three ids can land third and
        // become the single odd flower; with two ids the third entry stays the odd one.
        if (candidateIds.Count > 2)
        {
            groupFlowerIds = groupFlowerIds.Shuffle();
        }

        // Group sizes sum to nine slots: firstGroupSize (2 to 6), 8 - firstGroupSize, and one odd
        // flower; e.g. 4 + 4 + 1.
        var firstGroupSize = UnityEngine.Random.Range(2, 7);

        var groupSizes = new List<int>();
        groupSizes.Add(firstGroupSize);
        groupSizes.Add(8 - firstGroupSize);
        groupSizes.Add(1);

        var slotIndices = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        slotIndices = slotIndices.Shuffle();

        wrongFlowers = new List<Flower>();
        var needAd = false;
        // Group i gets groupSizes[i] flowers of groupFlowerIds[i], each in the next unused
        // shuffled slot, so the last flower planted is the odd one.
        for (var i = 0; i < groupSizes.Count; i++)
        {
            for (var j = 0; j < groupSizes[i]; j++)
            {
                //创建一个花
                var flowerId = groupFlowerIds[i];
                var slotIndex = slotIndices[0];
                slotIndices.RemoveAt(0);

                var slot = minigameBackground.slots[slotIndex];

                slot.PlantFlower(flowerId);
                slot.flower.PlayFadeIn();

                // Only the first unowned flower planted in a round gets the snow effect.
                if(ConfigHelper.GetManager<FlowerManager>().HasOwn(flowerId) == false && needAd == false)
                {
                    needAd = true;
                    slot.flower.PlaySnow();
                }

                wrongFlowers.Add(slot.flower);
            }
        }
        // The odd flower is taken out of wrongFlowers, leaving the eight majority flowers there.
        correctFlower = wrongFlowers[wrongFlowers.Count - 1];
        wrongFlowers.Remove(correctFlower);
        // The boxes show the three group ids in random order; with two pool ids, two boxes share
        // the same majority id.
        minigamePanel.Reload(groupFlowerIds.Shuffle(), OnClickBox);
        minigamePanel.ContainerFadeIn();

        isRoundReady = true;

        if (onRoundReady != null)
        {
            onRoundReady();
        }
    }

    public void CleanRound()
    {
        // Only the correct flower's fade-out triggers OnFlowerFadeOut, so recycling and the next
        // round happen once per round.
        correctFlower.onFadeOut = OnFlowerFadeOut;
        correctFlower.PlayFadeOut();
        foreach (var wrongFlower in wrongFlowers)
        {
            wrongFlower.PlayFadeOut();
        }
        minigamePanel.ContainerFadeOut();
        isRoundReady = false;

    }
    public void OnFlowerFadeOut(Flower flower)
    {
        ResourceManager.Recycle(correctFlower.gameObject);
        foreach (var wrongFlower in wrongFlowers)
        {
            ResourceManager.Recycle(wrongFlower.gameObject);
        }
        RefreshRound();
    }
    public void OnClickBox(MinigameBox box)
    {
        if (!isGameBegin)
        {
            return;
        }
        if(hasPenalty)
        {
            return;
        }
        if(isRoundReady == false)
        {
            return;
        }
        // Matching is by id, so any box carrying the odd flower's id counts as correct.
        if(box.flowerId == correctFlower.id) //一样的
        {
            SoundManager.PlayEffect("FlowerClip", 1f);


            var simpleFadeOutHUD = SimpleFadeOutHUD.CreateNumber(correctScore);
            simpleFadeOutHUD.transform.position = correctFlower.scoreHUDAnchor.transform.position;

            correctFlower.PlayFlash();

            AddScore(correctScore);

            CleanRound();
        }
        else
        {
            SoundManager.PlayEffect("ErrorClip", 1f);

            box.PlayWrong();

            TakePenalty();
        }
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

    }

    public MinigameBox GetCorrectBox()
    {
       for(var i = 0;i < minigamePanel.minigameBoxes.Count;i++)
        {
            var box = minigamePanel.minigameBoxes[i];
            if(box.flowerId == correctFlower.id)
            {
                return box;
            }
        }
        return null;
    }
}
