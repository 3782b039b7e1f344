/*
 * Base for the minigame panels, holding the shared timer, score, status and button references. The
 * static instance holds the panel created most recently; each subclass's own instance setter
 * writes to it.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class MinigamePanel : PopUpPanel
{
    #region Fields
    static MinigamePanel _instance;

    public Text gameTimerTxt;
    public Text gameScoreTxt;
    public Text gameStatusTxt;
    public Text gameDescriptionTxt;
    public Image gameTimerImg;
    public Button beginBtn;
    public Text beginTxt;
    public Button quitBtn;

    public MinigamePrepareText gamePrepareText;
    #endregion Fields

    #region Properties
    public static MinigamePanel instance
    {
        get
        {
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }
    #endregion Properties
}
