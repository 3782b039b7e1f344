/*
 * Shows a finished minigame's result. Show works out the star rate, gold, diamonds and a possible
 * new flower from the result and the award config, and credits them at once. It then starts a
 * chain of reveals: the stars up to the rate, a score scale-in, a count-up of the score, a
 * currency scale-in and count-up, the flower, and finally the award button. Update drives the
 * count-ups. The three ScaleInFinish handlers have no caller in this class and fit animation
 * events at the end of the matching animator states.
 */
using ValsaNor;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MinigameOverPanel : LeaveMinigamePanel
{
    public static MinigameOverPanel instance;

    public int rate;
    public int score;
    public int gold;
    public int diamond;
    public bool hasNewFlower;
    public string newFlowerId;

    // Data Controller
    public bool playScoreNumberAnim;
    public float scoreNumberAnimTimer;
    public float scoreNumberAnimDuration;

    public bool playCurrentNumberAnim;
    public float currentNumberAnimTimer;
    public float currentNumberAnimDuration;
    public MinigameResult minigameResult;

    public Action onClickGetAward;

    // Method
    public void Show(MinigameResult minigameResult)
    {
        instance = this;
        // instance is set before the base Show runs, so the panel is reachable while it opens.
        Show();

        tipTxt.gameObject.SetActive(false);
        getAwardBtn.gameObject.SetActive(false);
        quitBtn.gameObject.SetActive(false);
        cancelBtn.gameObject.SetActive(false);

        starContainer.gameObject.SetActive(true);
        currentLayout.gameObject.SetActive(true);
        scoreLayout.gameObject.SetActive(true);
        flowerLayout.gameObject.SetActive(true);

        // All stars start hidden. The left star is always shown, and the middle and right ones are
        // switched on only by the rate in the finish handlers.
        minigameStarLeft.image.enabled = false;
        minigameStarMiddle.image.enabled = false;
        minigameStarRight.image.enabled = false;

        minigameStarMiddle.gameObject.SetActive(false);
        minigameStarRight.gameObject.SetActive(false);

        scoreTitle.enabled = false;
        goldImg.enabled = false;
        diamondImg.enabled = false;

        titleTxt.text = Language.GetStr("UI", "Da_Tit1");
        scoreTitle.text = Language.GetStr("UI", "Da_ScoreTit");
        getAwardTxt.text = Language.GetStr("UI", "Da_GetAwardLab");

        scoreContent.text = string.Empty;
        goldTxt.text = string.Empty;
        diamondTxt.text = string.Empty;
        flowerTxt.text = string.Empty;

        getAwardBtn.onClick.AddListener(OnClickGetAward);

        var manager = ConfigHelper.GetManager<AwardConfigManager>();
        score = minigameResult.score;

        // Each rate step adds a star: rate 1 adds the middle star and rate 2 adds the right one.
        rate = manager.GetMinigameRate(score);
        gold = manager.GetMinigameGoldAward(score) + minigameResult.dropGold;
        diamond = minigameResult.dropDiamond;
        // Rewards are credited here, before any animation, so closing early does not lose them.
        Session.myUserData.AddCoin(gold);
        Session.myUserData.diamond += diamond;

        // An empty award id means there is no flower to give.
        if (string.IsNullOrEmpty(minigameResult.awardFlowerId))
        {
            newFlowerId = minigameResult.awardFlowerId;
            hasNewFlower = false;
        }
        else
        {
            newFlowerId = minigameResult.awardFlowerId;
            hasNewFlower = false;
            // A forced award skips the config chance check for this rate.
            if (minigameResult.forceAwardFlower || manager.CanGetAwardFlower(rate))
            {
                hasNewFlower = true;
                var flowerManager = ConfigHelper.GetManager<FlowerManager>();
                flowerManager.AddOwn(newFlowerId, 1);
            }
        }

        minigameStarLeft.PlayScaleIn();
        // Assigning the callback after starting the animation still works, because the finish
        // fires later.
        minigameStarLeft.onScaleInFinish = OnLeftStarScaleInFinish;

        SoundManager.PlayEffect("MiniEndClip");
    }

    public override void OnPanelClosed()
    {
        base.OnPanelClosed();

        getAwardBtn.onClick.RemoveListener(OnClickGetAward);
    }

    public static MinigameOverPanel Create()
    {
        return ResourceManager.Instantiate<MinigameOverPanel>("Prefab/UI/Minigame", "LeaveMinigamePanel", MainCanvas.GetMiddle());
    }

    // Method
    public void Update()
    {
        if (playScoreNumberAnim)
        {
            scoreNumberAnimTimer += Time.deltaTime;
            // Once the second is up, the exact score is shown and the currency stage starts.
            if (scoreNumberAnimTimer >= scoreNumberAnimDuration)
            {
                scoreContent.text = score.ToString();
                playScoreNumberAnim = false;
                PlayCurrentScaleIn();
            }
            else
            {
                var percent = EaseUtil.GetPercent(scoreNumberAnimTimer / scoreNumberAnimDuration);
                // For example, score 250 at an eased percent of 0.4 shows 100.
                var nextScore = (int)Mathf.Round(score * percent);
                scoreContent.text = nextScore.ToString();
            }
        }

        if (playCurrentNumberAnim)
        {
            currentNumberAnimTimer += Time.deltaTime;
            if (currentNumberAnimTimer >= currentNumberAnimDuration)
            {
                goldTxt.text = gold.ToString();
                diamondTxt.text = diamond.ToString();
                playCurrentNumberAnim = false;
                OnCurrentNumberAnimFinish();
            }
            else
            {
                var percent = EaseUtil.GetPercent(currentNumberAnimTimer / currentNumberAnimDuration);
                // Gold and diamonds count up together on the same eased curve.
                var nextGold = (int)Mathf.Round(gold * percent);
                var nextDiamond = (int)Mathf.Round(diamond * percent);
                goldTxt.text = nextGold.ToString();
                diamondTxt.text = nextDiamond.ToString();
            }
        }
    }

    public void OnLeftStarScaleInFinish()
    {
        if (rate >= 1)
        {
            minigameStarMiddle.gameObject.SetActive(true);
            minigameStarMiddle.PlayScaleIn();
            minigameStarMiddle.onScaleInFinish = OnMiddleStarScaleInFinish;
        }
        else
        {
            PlayScoreScaleIn();
        }
    }

    public void OnMiddleStarScaleInFinish()
    {
        if (rate >= 2)
        {
            minigameStarRight.gameObject.SetActive(true);
            minigameStarRight.PlayScaleIn();
            minigameStarRight.onScaleInFinish = OnRightStarScaleInFinish;
        }
        else
        {
            PlayScoreScaleIn();
        }
    }

    public void OnRightStarScaleInFinish()
    {
        PlayScoreScaleIn();
    }

    public void PlayScoreScaleIn()
    {
        DelayCall.Call(() =>
        {
            scoreTitle.enabled = true;
        }, 1);
        // The title is enabled one DelayCall unit after the score animation starts.
        animator.Play("ScoreScaleIn", 0);
    }

    public void OnScoreScaleInFinish()
    {
        playScoreNumberAnim = true;
        scoreNumberAnimTimer = 0;
        // The score count-up takes one second.
        scoreNumberAnimDuration = 1;
    }

    public void PlayCurrentScaleIn()
    {
        goldImg.enabled = true;
        diamondImg.enabled = true;
        animator.Play("CurrentScaleIn", 0);
    }

    public void OnCurrentScaleInFinish()
    {
        playCurrentNumberAnim = true;
        currentNumberAnimTimer = 0;
        // The gold and diamond count-up takes one second.
        currentNumberAnimDuration = 1;
    }

    public void OnCurrentNumberAnimFinish()
    {
        if (hasNewFlower)
        {
            var minigameBox = MinigameBox.Create(minigameBoxAnchor);
            minigameBox.data = newFlowerId;
            flowerTxt.text = FlowerUtil.GetName(newFlowerId);
            // An 80 by 80 box holds the tile; the zero size in the other branch collapses the
            // slot. The layout is rebuilt at once so the row fits its new contents before
            // FlowerScaleIn plays.
            minigameBoxAnchor.sizeDelta = new Vector2(80, 80);
            LayoutRebuilder.ForceRebuildLayoutImmediate(flowerLayout);
        }
        else
        {
            minigameBoxAnchor.sizeDelta = new Vector2(0, 0);
            flowerTxt.text = Language.GetStr("UI", "Da_HigherScore");
            LayoutRebuilder.ForceRebuildLayoutImmediate(flowerLayout);
        }
        animator.Play("FlowerScaleIn", 0);

    }

    public void OnFlowerScaleInFinish()
    {
        DelayCall.Call(() =>
        {
            getAwardBtn.gameObject.SetActive(true);
        }, 1);
        animator.Play("AwardBtnScaleIn", 0);
    }

    public void OnClickGetAward()
    {
        // The panel closes before the caller's handler runs.
        Close();
        if (onClickGetAward != null)
            onClickGetAward();
    }
}
