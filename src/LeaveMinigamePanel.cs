/*
 * Shared base for the game-over and quit dialogs, which both load the same LeaveMinigamePanel
 * prefab. Awake binds every section and button by name, and each subclass's Show then decides
 * which sections are visible and what their text says.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class LeaveMinigamePanel : PopUpPanel
{
    #region Fields
    public Animator animator;

    public Text tipTxt;

    public Transform starContainer;
    public MinigameStar minigameStarLeft;
    public MinigameStar minigameStarMiddle;
    public MinigameStar minigameStarRight;

    public Transform scoreLayout;
    public Text scoreTitle;
    public Text scoreContent;

    public Transform currentLayout;

    public RectTransform flowerLayout;
    public Image goldImg;
    public Text goldTxt;
    public Image diamondImg;
    public Text diamondTxt;
    public RectTransform minigameBoxAnchor;
    public Text flowerTxt;

    public Button getAwardBtn;

    public Button quitBtn;
    public Button cancelBtn;

    public Text getAwardTxt;
    public Text quitTxt;
    public Text cancelTxt;
    #endregion Fields

    #region Methods
    /// <summary>
    /// Virtual so a subclass can extend it; an override has to call this base version, or the bound
    /// fields stay unassigned for the subclass Show.
    /// </summary>
    public virtual void Awake()
    {
        animator = GetComponent<Animator>();

        // Children are looked up by "$"-prefixed names, so renaming a node in the prefab leaves
        // the matching field null. titleTxt is the field inherited from PopUpPanel.
        titleTxt = this.Find<Text>("$Title");
        tipTxt = this.Find<Text>("$Tip");

        starContainer = this.Find("$StarContainer");
        minigameStarLeft = this.Find<MinigameStar>("$Star0");
        minigameStarMiddle = this.Find<MinigameStar>("$Star1");
        minigameStarRight = this.Find<MinigameStar>("$Star2");

        scoreLayout = this.Find("$ScoreLayout");
        scoreTitle = this.Find<Text>("$ScoreTitle");
        scoreContent = this.Find<Text>("$ScoreContent");

        currentLayout = this.Find("$CurrentLayout");

        flowerLayout = this.Find<RectTransform>("$FlowerLayout");
        goldImg = this.Find<Image>("$GoldIcon");
        goldTxt = this.Find<Text>("$GoldTxt");
        diamondImg = this.Find<Image>("$DiamondIcon");
        diamondTxt = this.Find<Text>("$DiamondTxt");
        minigameBoxAnchor = this.Find<RectTransform>("$MinigameBoxAnchor");
        flowerTxt = this.Find<Text>("$FlowerTxt");

        getAwardBtn = this.Find<Button>("$AwardBtn");

        quitBtn = this.Find<Button>("$QuitBtn");
        cancelBtn = this.Find<Button>("$CancelBtn");

        getAwardTxt = this.Find<Text>("$AwardTxt");
        quitTxt = this.Find<Text>("$QuitTxt");
        cancelTxt = this.Find<Text>("$CancelTxt");
    }
    #endregion Methods
}
