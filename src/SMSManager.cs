/*
 * Binds the player's phone number through the SMSSDK plugin and a server request. Start stores
 * this component as the static instance, initialises the SMSSDK component on the same GameObject
 * and registers itself as its handler, so GetCode and the onComplete and onError callbacks work
 * only after Start. CommitCode sends phone, zone and code through UserRequest.SavePhone and
 * branches on the JSON reply, and ConfirmExist loads a returned save for a moment to show its
 * level before the player decides to restore it.
 */
using UnityEngine;
using cn.SMSSDK.Unity;
using ValsaNor;
using LitJson;


public class SMSManager : MonoBehaviour, SMSSDKHandler{
    public	SMSSDK smssdk;
    private string phone;
    private string result;

    static SMSManager instance;

    /// <summary>
    /// Template code passed with every getCode request.
    /// </summary>
    string tempCode = "YOUR_SMSSDK_TEMPLATE_CODE";
    // Use this for initialization
    void Start()
    {
        instance = this;
        Debug.Log("[SMSSDK]Demo  ===>>>  Start");
        smssdk = gameObject.GetComponent<SMSSDK>();
        smssdk.init("YOUR_SMSSDK_APP_KEY", "YOUR_SMSSDK_APP_SECRET", true);
        smssdk.setHandler(this);
    }

    public void GetCode(string phone, string zone)
    {
        // Requests a voice code, not a text message, for the given phone and zone.
        smssdk.getCode(CodeType.Voice, phone, zone, tempCode);
    }

    public void CommitCode(string phone, string zone, string code)
    {
        UserRequest.SavePhone(phone, zone, code).ResultEvent.AddListener(
            delegate (bool success, JsonData json) {
                if (success)
                {
                    // Keys are checked in order, so "error" wins even when other keys are present;
                    // a reply with none of the three keys shows nothing.
                    if (JsonUtil.ContainKey(json, "error"))
                    {
                        AlertPanel.Show(Language.GetStr("UI", "L_BindFail"), AlertPanel.STYLE_ONE_BUTTON);
                    }
                    else if (JsonUtil.ContainKey(json, "l")) //confirm exist
                    {
                        ConfirmExist(json);
                    }
                    else if (JsonUtil.ContainKey(json, "mobile")) //success
                    {
                        string mobile = JsonUtil.ToString(json, "mobile");
                        Session.myUserData.mobile = mobile;
                        UserRequest.Save();
                        AlertPanel.Show(Language.GetStr("UI", "L_BindSuccess"), AlertPanel.STYLE_ONE_BUTTON);
                    }
                }
                else
                {
                    AlertPanel.Show(Language.GetStr("UI", "L_BindFail"), AlertPanel.STYLE_ONE_BUTTON);
                }
            }
        );
    }

    public void onComplete(int action, object resp)
    {
        ActionType actionType = (ActionType)action;
        if (resp != null) result = resp.ToString();
        // The action number is cast to the SDK's ActionType; only GetSupportedCountries and Submit
        // are handled, other actions only update result.
        if (actionType == ActionType.GetSupportedCountries)
        {
            string isSmart = (string)resp;
            Debuger.Log("isSmart :" + isSmart);
        }
        //提交验证
        else if (actionType == ActionType.Submit)
        {
            // The cast throws when resp is not a string; on success SavePhone only writes a log
            // line.
            string commitCodeString = (string)resp;
            Debuger.Log("commitCodeString :" + commitCodeString);
            SavePhone();
        }
    }

    public void onError(int action, object resp)
    {

        Debuger.Log("Error :" + resp);
        result = resp.ToString();
        Debuger.Log("OnError ******resp" + resp);
    }

    void SavePhone()
    {
        Debuger.LogError("Save phone");
    }

    void ConfirmExist(JsonData json)
    {
        string mobile = JsonUtil.ToString(json, "mobile");
        string saveXml = JsonUtil.ToString(json, "l");
        int praise = JsonUtil.ToInt(json, "p");
        // The returned save is made current and ControlManager reloaded so GetGardenData reads
        // that save's level; then currentSaveData is cleared and a second reload brings back the
        // live data, so the level must be read in between.
        SaveData data = new SaveData(saveXml);
        SaveManager.currentSaveData = data;
        ControlManager.Reload();
        int nextLevel = ControlManager.GetGardenData().GetLevel();
        int nextVersion = data.LoadVersion();
        SaveManager.currentSaveData = null;
        ControlManager.Reload();
        // The level is put into the localized text in place of Language.replaceLabel.
        AlertPanel.Show(Language.GetStr("Common", "RecoverConfig").Replace(Language.replaceLabel, nextLevel.ToString())
                , AlertPanel.STYLE_TWO_BUTTON, delegate (AlertCloseEvent evt)
                {
                    // On Yes the local save is replaced by the returned XML, praise and mobile are
                    // copied into the session user data and the game goes back to Loading; No
                    // changes nothing.
                    if (evt.detail == AlertPanel.YES)
                    {
                        SaveManager.mySaveData.Init(saveXml);
                        //praise need set
                        Session.myUserData.praise = praise;
                        Session.myUserData.mobile = mobile;
                        GameController.instance.SetState(GameController.GameState.Loading);
                    }
                });
    }
    #region
    /// <summary>
    /// Returns null until Start has run on a scene object; unlike SDKUtil it never creates one.
    /// </summary>
    public static SMSManager GetInstance()
    {
        return instance;
    }
    #endregion
}
