/*
 * Holds the find-match minigame's tool containers and buttons. Create puts the panel under the
 * canvas middle layer and stores it through the instance setter, which also updates the shared
 * MinigamePanel.instance so code that reads the base slot reaches this panel.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class FindMatchMinigamePanel : MinigamePanel
{
    #region Fields
    public static FindMatchMinigamePanel _instance;

    public Transform watercanContainer;
    public Transform fertilizerContainer;
    public Transform shovelContainer;
    public Button watercanButton;
    public Button fertilizerButton;
    public Button shovelButton;
    #endregion Fields

    #region Properties
    public static FindMatchMinigamePanel instance
    {
        get
        {
            return _instance;
        }
        set
        {
            // Keeps the base class's static slot in step with this subclass's own slot.
            MinigamePanel.instance = value;
            _instance = value;
        }
    }
    #endregion Properties

    #region Methods
    public static FindMatchMinigamePanel Create()
    {
        return instance = ResourceManager.Instantiate<FindMatchMinigamePanel>("Prefab/UI/Minigame", "FindMatchMinigamePanel", MainCanvas.GetMiddle());
    }
    #endregion Methods
}
