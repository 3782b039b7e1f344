/*
 * Runs the tool-matching game: every background slot gets a flower, and over time random idle
 * flowers receive a tool request (shovel, watercan or fertilizer) that the player must answer with
 * the matching button in request order. Requests form a queue in operators, and busyFlowers holds
 * each request's flower at the same index. A correct click removes the front of both lists and
 * returns the flower to idleFlowers; a wrong one applies the penalty and leaves the queue as it
 * is. Update drives the game timer, the penalty timer and request creation while the game runs.
 * Button listeners are added in Enter and removed in Exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class FindMatchMinigameManager : MinigameManager
{
    public static FindMatchMinigameManager m_instance;
    public static FindMatchMinigameManager instance
    {
        get { return m_instance; }
        set
        {
            MinigameManager.instance = value;
            m_instance = value;
        }
    }
    public FindMatchMinigamePanel m_minigamePanel;
    public FindMatchMinigamePanel minigamePanel
    {
        get { return m_minigamePanel; }
        set
        {
            base.minigamePanel = value;
            m_minigamePanel = value;
        }
    }

    public int correctScore = 0;

    public float createOperatorTimer = 0f;
    public float createOperatorDuration = 0f;
    public float createOperatorDump = 0f;

    public List<Flower> idleFlowers;
    public List<Flower> busyFlowers;
    public List<FlowerOperator> operators;

    public Action<FlowerOperator> onCreateOperator;

    public override void Enter()
    {
        instance = this;
        base.Enter();

        // The tool buttons stay hidden until OnClickBegin shows them.
        minigamePanel.watercanContainer.gameObject.SetActive(false);
        minigamePanel.fertilizerContainer.gameObject.SetActive(false);
        minigamePanel.shovelContainer.gameObject.SetActive(false);

        minigamePanel.gameDescriptionTxt.text = Language.GetStr("UI", "D_DescA");
		
        minDropX = minigameBackground.leftBorder.position.x;
        maxDropX = minigameBackground.rightBorder.position.x;
        dropY = minigameBackground.leftBorder.position.y;
        dropZ = minigameBackground.leftBorder.position.z;

        minigamePanel.shovelButton.onClick.AddListener(OnClickShovel);
        minigamePanel.watercanButton.onClick.AddListener(OnClickWatercan);
        minigamePanel.fertilizerButton.onClick.AddListener(OnClickFertilizer);

        var flowerManager = ConfigHelper.GetManager<FlowerManager>();
        var ownedFlowerIds = flowerManager.GetOwnedIds();

        // A pending award flower goes to the front of the pool so slot 0 plants it.
        if (minigameResult.HasAwardFlower())
        {
            ownedFlowerIds.Insert(0, minigameResult.awardFlowerId);
        }

        // An empty pool gets the single id "1" so every slot still has an id to plant.
        if(ownedFlowerIds.Count == 0)
        {
            ownedFlowerIds.Add("1");
        }

        operators = new List<FlowerOperator>();
        idleFlowers = new List<Flower>();
        busyFlowers = new List<Flower>();

        var needAd = false;
        for (var i = 0; i < minigameBackground.slots.Count; i++)
        {
            string flowerId;

            if (i == 0 && minigameResult.HasAwardFlower())
            {
                flowerId = ownedFlowerIds[0];
                // The award id leaves the pool only while other ids remain, so the pool never
                // drops below one entry and GetRandom always has something to draw.
                if (ownedFlowerIds.Count > 1)
                {
                    ownedFlowerIds.RemoveAt(0);
                }
            }
            else
            {
                flowerId = ownedFlowerIds.GetRandom();
            }

            var slot = minigameBackground.slots[i];
            slot.PlantFlower(flowerId);

            idleFlowers.Add(slot.flower);

            // Each time the award flower is planted, one more occurrence is removed here while
            // more than one id remains; the first unowned award flower gets the snow effect.
            if(flowerId == minigameResult.awardFlowerId)
            {
                if(needAd == false && flowerManager.HasOwn(flowerId) == false)
                {
                    needAd = true;
                    slot.flower.PlaySnow();
                }
                if(ownedFlowerIds.Count>1)
                {
                    ownedFlowerIds.Remove(flowerId);
                }
            }

        }
        correctScore = 15;
        // A timer of 0 makes the first request appear on the first running frame; later gaps start
        // at 2 s and shrink by the 0.9 factor each time.
        createOperatorTimer = 0f;
        createOperatorDuration = 2f;
        createOperatorDump = 0.9f;
    }

    public override void Exit()
    {
        base.Exit();
        // Removing the same listeners that Enter added keeps a later Enter from stacking duplicate
        // handlers.
        minigamePanel.shovelButton.onClick.RemoveListener(OnClickShovel);
        minigamePanel.watercanButton.onClick.RemoveListener(OnClickWatercan);
        minigamePanel.fertilizerButton.onClick.RemoveListener(OnClickFertilizer);
    }

    public override void CreatePanel()
    {
        minigamePanel = FindMatchMinigamePanel.Create();
        minigamePanel.Show();
    }


	public static FindMatchMinigameManager Create()
	{
        var gameObject = new GameObject("FindMatchMinigameManager");
        return gameObject.AddComponent<FindMatchMinigameManager>();
	}

    public override void OnClickBegin()
    {
        base.OnClickBegin();

        minigamePanel.watercanContainer.gameObject.SetActive(true);
        minigamePanel.fertilizerContainer.gameObject.SetActive(true);
        minigamePanel.shovelContainer.gameObject.SetActive(true);
    }

    public void OnClickShovel()
    {
        if (!isGameBegin)
        {
            return;
        }
        // Clicks are ignored during a penalty or when no request is waiting; only the front
        // request's type is checked.
        if (hasPenalty || operators.Count == 0)
        {
            return;
        }
        if (operators[0].operatorType == FlowerOperator.Type.Shovel)
        {
            OperateCorrect(minigamePanel.shovelButton);
        }
        else
        {
            OperateWrong(minigamePanel.shovelButton);
        }
    }
    public void OnClickWatercan()
    {
        if (!isGameBegin)
        {
            return;
        }
        if (hasPenalty || operators.Count == 0)
        {
            return;
        }
        if (operators[0].operatorType == FlowerOperator.Type.Watercan)
        {
            OperateCorrect(minigamePanel.watercanButton);
        }
        else
        {
            OperateWrong(minigamePanel.watercanButton);
        }
    }
    public void OnClickFertilizer()
    {
        if (!isGameBegin)
        {
            return;
        }
        if (hasPenalty || operators.Count == 0)
        {
            return;
        }
        if (operators[0].operatorType == FlowerOperator.Type.Fertilizer)
        {
            OperateCorrect(minigamePanel.fertilizerButton);
        }
        else
        {
            OperateWrong(minigamePanel.fertilizerButton);
        }
    }
    public void OperateCorrect(Button button)
    {

        // busyFlowers[0] is the flower of operators[0], because UpdateOperator appends to both
        // lists together and this method removes from both together.
        busyFlowers[0].PlayFlash();

        // Restarts the ScaleUp state from time 0 on layer 0, even if it is already playing.
        button.GetComponent<Animator>().Play("ScaleUp",0,0f);
        operators[0].Recycle();
        operators.RemoveAt(0);

        var fadeOutHUD = SimpleFadeOutHUD.CreateNumber(correctScore);
        fadeOutHUD.transform.position = busyFlowers[0].scoreHUDAnchor.transform.position;

        // The served flower goes back to idleFlowers and can receive a new request.
        idleFlowers.Add(busyFlowers[0]);
        busyFlowers.RemoveAt(0);

        ResetOperatorOrder();
        AddScore(correctScore);
        SoundManager.PlayEffect("CurrentClip", 1f);
    }
    public void OperateWrong(Button button)
    {
        // A wrong click leaves the queue unchanged, so the same front request must still be
        // answered.
        button.GetComponent<Animator>().Play("Wrong",0,0f);
        operators[0].PlayWrong();
        busyFlowers[0].PlayRed();
        TakePenalty();

        SoundManager.PlayEffect("ErrorClip", 1f);
    }
    /// <summary>
    /// Restyles the queue: the front request is outlined at scale 1.2, the second is plain at 1.1,
    /// and the rest are half transparent at scale 1.
    /// </summary>
    public void ResetOperatorOrder()
    {
        if (operators.Count >= 1)
        {
            var firstOperator = operators[0];
            foreach (var outline in firstOperator.outlines)
            {
                outline.SetActive(true);
            }
            firstOperator.icon.SetAlpha(1f);
            firstOperator.transform.localScale = Vector3.one * 1.2f;
        }

        if (operators.Count >= 2)
        {
            var secondOperator = operators[1];
            foreach (var outline in secondOperator.outlines)
            {
                outline.SetActive(false);
            }
            secondOperator.icon.SetAlpha(1f);
            secondOperator.transform.localScale = Vector3.one * 1.1f;
        }

        for (var i = 2; i < operators.Count; i++)
        {
            var yetOperator = operators[i];
            foreach (var outline in yetOperator.outlines)
            {
                outline.SetActive(false);
            }
            yetOperator.icon.SetAlpha(0.5f);
            yetOperator.transform.localScale = Vector3.one;
        }
    }


    public void Update()
    {
       if(!isGameBegin)
        {
            return;
        }
       if(isGamePause)
        {
            return;
        }
       if(isGameOver)
        {
            return;
        }

        UpdateGameTimer();
        UpdatePenaltyTimer();
        UpdateOperator();


    }

    public void UpdateOperator()
    {
        // No idle flower means every flower already has a request, so the countdown pauses until
        // one is served.
        if (idleFlowers.Count == 0)
        {
            return;
        }
        createOperatorTimer -= Time.deltaTime;
        if (createOperatorTimer > 0f)
        {
            return;
        }
        // For example, the gaps run 2, 1.8, 1.62 and 1.458 s, because createOperatorDuration is
        // multiplied by 0.9 after each spawn.
        createOperatorTimer = createOperatorDuration;
        createOperatorDuration = createOperatorDuration * createOperatorDump;


        // The int Range excludes 3, giving 0, 1 or 2, which is cast to a request type.
        var operatorType = (FlowerOperator.Type)UnityEngine.Random.Range(0, 3);

        var flower = idleFlowers.GetRandom();
        idleFlowers.Remove(flower);
        busyFlowers.Add(flower);

        var flowerOperator = FlowerOperator.Create(flower.operatorAnchor);
        flowerOperator.Show(operatorType);
        operators.Add(flowerOperator);

        ResetOperatorOrder();

        if(onCreateOperator != null)
        {
            onCreateOperator(flowerOperator);
        }
    }
}
