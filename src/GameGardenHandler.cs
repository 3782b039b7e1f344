/*
 * Builds the home garden and main panel from the saved game, starts the beginner tutorial at its
 * level, and gates features on garden level. Check sets the initial visibility of the visit,
 * dress-show, party, dress-room, comment and friend controls from the current level. While the
 * state is active, OnUserLevelChanged unlocks a feature and starts its tutorial when the level
 * lands exactly on that feature's threshold. PlayAnim then plays an unlock camera animation for
 * three garden items. End drops every level listener.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class GameGardenHandler : GameHandler
{
    MainPanel mainPanel;
    Garden garden;

    public override void Begin()
    {
        StringFilter.Initialize();
        GardenData data = new GardenData(SaveManager.mySaveData);
        garden = Garden.Create();
        garden.InitializeHome(data);
        mainPanel = MainPanel.Create();
        mainPanel.ShowHome(data);
        // Exact equality: only a player at the tutorial level gets the beginner tutorial, not one
        // who has passed it.
        if (data.level == TutoManager.noobTutoLv)
        {
            TutoManager.instance.NoobTuto(garden, mainPanel);
        }
        // This subscription is made on every Begin; End's RemoveAllListeners keeps it from
        // stacking when the state is re-entered.
        Session.GardenLevelChanged.AddListener(OnUserLevelChanged);


        Check(data.level);
    }
    public override void End()
    {
        base.End();
        // RemoveAllListeners clears every listener on the shared GardenLevelChanged event, not
        // just this handler's.
        Session.GardenLevelChanged.RemoveAllListeners();
    }

    private void Check(int lv)
    {
        // Each feature is hidden below its threshold and shown at or above it. For a threshold of
        // 5, levels 0 to 4 hide the button and level 5 shows it.
        if(lv < TutoManager.visitTutoLv)
        {
            mainPanel.visitBtn.gameObject.SetActive(false);
        }
        else
        {
            mainPanel.visitBtn.gameObject.SetActive(true);
        }
        if(lv < TutoManager.dressShowTutoLv)
        {
            mainPanel.dressShowBtn.gameObject.SetActive(false);
        }
        else
        {
            mainPanel.dressShowBtn.gameObject.SetActive(true);
        }
        if(lv < TutoManager.partyTutoLv)
        {
            mainPanel.partyBtn.gameObject.SetActive(false);
        }
        else
        {
            mainPanel.partyBtn.gameObject.SetActive(true);
        }
        // Below the dress-room threshold, the button stays visible but is grayed, and its clicks
        // are replaced by a toast and an error sound. At or above the threshold, this method
        // leaves the button untouched; OnUserLevelChanged restores it on the exact level.
        if(lv < TutoManager.dressRoomTutoLv)
        {
            mainPanel.dressRoomBtn.GetComponent<Image>().material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
            mainPanel.dressRoomBtn.onClick.RemoveAllListeners();
            mainPanel.dressRoomBtn.onClick.AddListener(
                ()=> {
                    Toast.Show(Language.GetStr("UI", "C_DressRoom"));
                    SoundManager.PlayEffect("ErrorClip", 1);
                }
            );
        }
        // There is no else branch here: at higher levels, these two controls keep the state they
        // were given on creation.
        if(lv < TutoManager.visitTutoLv)
        {
            mainPanel.commentContainer.gameObject.SetActive(false);
            mainPanel.friendBtn.gameObject.SetActive(false);
        }
    }

    public void OnUserLevelChanged()
    {
        var lv = Session.gardenLevel;
        Debug.LogError("Level:"+lv);
        // Matching is on exact levels only, so a change that jumps past a threshold triggers none
        // of that threshold's unlock or tutorial. Each branch closes any open ControlPanel and
        // UnlockAlertPanel before starting its tutorial.
        if (lv == TutoManager.visitTutoLv)
        {

            mainPanel.visitBtn.gameObject.SetActive(true);
            if (ControlPanel.instance != null) {
                ControlPanel.instance.Close();
            }
            if(UnlockAlertPanel.instance!=null){
                UnlockAlertPanel.instance.Close();
            }
            TutoManager.instance.VisitTuto();
            mainPanel.commentContainer.gameObject.SetActive(true);
            mainPanel.friendBtn.gameObject.SetActive(true);
        }
        else if (lv == TutoManager.dressRoomTutoLv)
        {
            // Null restores the default UI material, undoing the gray set in Check, and the click
            // is rewired to open the dress room.
            mainPanel.dressRoomBtn.GetComponent<Image>().material = null;
            if (ControlPanel.instance != null) {
                ControlPanel.instance.Close();
            }
            if(UnlockAlertPanel.instance!=null){
                UnlockAlertPanel.instance.Close();
            }
            mainPanel.dressRoomBtn.onClick.RemoveAllListeners();
            TutoManager.instance.DressRoomTuto();
            mainPanel.dressRoomBtn.onClick.AddListener(
            ()=>{
                mainPanel.OnClickDressRoom();
            }
            );
        }
        else if(lv == TutoManager.dressShowTutoLv)
        {
            mainPanel.dressShowBtn.gameObject.SetActive(true);
            if (ControlPanel.instance != null) {
                ControlPanel.instance.Close();
            }
            if(UnlockAlertPanel.instance!=null){
                UnlockAlertPanel.instance.Close();
            }
            TutoManager.instance.DressShowTuto();
        }
        else if(lv == TutoManager.partyTutoLv)
        {
            mainPanel.partyBtn.gameObject.SetActive(true);
            if (ControlPanel.instance != null) {
                ControlPanel.instance.Close();
            }
            if(UnlockAlertPanel.instance!=null){
                UnlockAlertPanel.instance.Close();
            }
            TutoManager.instance.PartyTuto();
        }
        else if(lv == TutoManager.tryMakeupTutoLv)
        {
            if (ControlPanel.instance != null) {
                ControlPanel.instance.Close();
            }
            if(UnlockAlertPanel.instance!=null){
                UnlockAlertPanel.instance.Close();
            }
            TutoManager.instance.TryMakeupTuto(garden);
        }
        // Runs on every level change, after any tutorial branch.
        PlayAnim(lv);
      

    }
    /// <summary>
    /// Renderers 4, 5 and 6 of the garden view's list drive the rainbow, tree and bird unlocks, so
    /// the list needs at least seven entries whose data are ControlData. The else-if chain plays
    /// only the first item whose unlock level equals lv.
    /// </summary>
    private void PlayAnim(int lv){
            if(lv == (GardenView.instance.listView.GetItemRendererList()[4].data as ControlData).GetUnlockLevel())
            {
                if (ControlPanel.instance != null) {
                    ControlPanel.instance.Close();
                }
                if(UnlockAlertPanel.instance!=null){
                UnlockAlertPanel.instance.Close();
                }
                Garden.instance.PlayRainbowCameraAnim();
            Garden.instance.UnlockRainbow();
            Debug.LogError("play rainbow");
            }
            else if(lv == (GardenView.instance.listView.GetItemRendererList()[5].data as ControlData).GetUnlockLevel())
            {
                if (ControlPanel.instance != null) {
                    ControlPanel.instance.Close();
                }
                if(UnlockAlertPanel.instance!=null){
                UnlockAlertPanel.instance.Close();
                }
                Garden.instance.PlayTreeCameraAnim();
            Garden.instance.UnlockTree();
            Debug.LogError("play tree");
            }
            else if(lv == (GardenView.instance.listView.GetItemRendererList()[6].data as ControlData).GetUnlockLevel())
            {
                if (ControlPanel.instance != null) {
                    ControlPanel.instance.Close();
                }
                if(UnlockAlertPanel.instance!=null){
                UnlockAlertPanel.instance.Close();
                }
                Garden.instance.PlayBirdCameraAnim();
            Garden.instance.UnlockBird();
            Debug.LogError("play bird");
            }
        }
}
