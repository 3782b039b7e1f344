/*
 * A loading popup whose title and warning text come from the language table.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : PopUpPanel
{
    public Text loadingTxt;
    public Text infoTxt;

    /// <summary>
    /// Awake runs once per instance, so these texts are set before the first show and are not
    /// refreshed on later shows.
    /// </summary>
    private void Awake()
    {
        loadingTxt.text = Language.GetStr("UI", "AJ_Title");
        infoTxt.text = Language.GetStr("UI", "U_WarningText");
    }

    public override void OnPanelShown()
    {
        base.OnPanelShown();
    }

    public static LoadingPanel Create()
    {
        return PopUpManager.AddPopUp <LoadingPanel> ("Prefab/UI/Public/LoadingPanel");
    }
}
