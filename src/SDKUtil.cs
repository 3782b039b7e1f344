///
/// 与各平台SDK交互
///
using UnityEngine;
using ValsaNor;

public class SDKUtil : MonoBehaviour
{
    //SDKLogin
    public SDKLoginEvent SDKLoginResult = new SDKLoginEvent();
    /// <summary>
    /// Set by OnLogin to the id the native side sends and reset to empty by OnLogout.
    /// </summary>
    public string userId { private set; get; }
    public const string ROLE_CREATE = "createRole";
    public const string ROLE_ENTER_SEVER = "enterServer";
    public const string ROLE_LEVEL_UP = "levelUp";

    /// <summary>
    /// Static Java class created in Awake; every native call in this class goes through its static
    /// methods.
    /// </summary>
    private AndroidJavaClass jc;
    //Reward video
    ValsaNor.CallBackUtil.BoolCallBack hasRewardCallback;
    ValsaNor.CallBackUtil.BoolCallBack showRewardCallback;
    //pay
    ValsaNor.CallBackUtil.StringCallBack payCallback;
    //Exit alert
    AlertPanel quitAlert;

    /// <summary>
    /// The one component built lazily by GetInstance.
    /// </summary>
    static SDKUtil instance;

    // Use this for initialization (in Awake, so a call in the frame GetInstance creates this finds jc set)
    void Awake()
    {

        AndroidJNIHelper.debug = true;
        // The class name is the app identifier plus ".GardenActivity"; for identifier "a.b" it is
        // "a.b.GardenActivity".
        string activityName = Application.identifier + ".GardenActivity";
        Debuger.Log("Android Class : " + activityName);
        jc = new AndroidJavaClass(activityName);
        // Hands the native class this GameObject's name, which is "SDKUtil" when GetInstance
        // builds it; the On* methods below each take one string as their result.
        jc.CallStatic("setResponseGameObject", new object[] { this.name });
    }

    #region Login
    public void Login()
    {
        try
        {
            jc.CallStatic("login");
        }
        catch (System.Exception e)
        {
            // When the native call throws, the error is logged and SDKLoginResult still fires with
            // true and an empty id, so the login flow goes on without a user id.
            Debuger.LogException(e);
            SDKLoginResult.Invoke(true, string.Empty);
        }
    }

    public void OnLogin(string value)
    {
        // The id is stored before listeners run, so they can already read userId.
        userId = value;
        SDKLoginResult.Invoke(true, value);
    }

    public void Logout()
    {
        try
        {
            jc.CallStatic("logout");
        }
        catch (System.Exception e)
        {
            Debuger.LogException(e);
            // Falls back to OnLogout directly, clearing userId and sending the game back to the
            // Loading state.
            OnLogout(string.Empty);
        }
    }

    public void OnLogout(string value)
    {
        userId = string.Empty;
        //go back to login
        GameController.instance.SetState(GameController.GameState.Loading);
    }

    public void SetRoleInfo(string type)
    {
        try
        {
            // Sends the type, normally one of the ROLE_ constants, with the session user id,
            // nickname and garden level; a failure is only logged.
            jc.CallStatic("setRoleInfo", type, Session.myUserId, Session.myUserData.nick, Session.gardenLevel);
        }
        catch (System.Exception e)
        {
            Debuger.LogException(e);
        }
    }

    public void HasRewardVideo(CallBackUtil.BoolCallBack callBack)
    {
        // The callback is stored before the call and answered later through OnAdsResult; only one
        // is held, so a second call replaces the first.
        hasRewardCallback = callBack;
        try
        {
            jc.CallStatic("hasRewardVideo");
        }
        catch (System.Exception e)
        {
            Debuger.LogException(e);
        }
    }

    public void ShowRewardVideo(CallBackUtil.BoolCallBack callBack)
    {
        showRewardCallback = callBack;
        try
        {
            jc.CallStatic("showRewardVideo");
        }
        catch (System.Exception e)
        {
            Debuger.LogException(e);
        }
    }

    public void OnAdsResult(string value)
    {
        // "success" and "failed" go to showRewardCallback as true and false; "ready" and "prepare"
        // go to hasRewardCallback, only when it is set; any other string does nothing.
        if (value.Equals("success"))
        {
            showRewardCallback(true);
        }
        else if (value.Equals("failed"))
        {
            showRewardCallback(false);
        }
        else if (value.Equals("ready"))
        {
            if (hasRewardCallback != null)
            {
                hasRewardCallback(true);
            }
        }
        else if (value.Equals("prepare"))
        {
            if (hasRewardCallback != null)
            {
                hasRewardCallback(false);
            }
        }
    }

    public void Pay(string orderId, string payCode, string productName, string productDesc, int price, ValsaNor.CallBackUtil.StringCallBack callBack)
    {
        // Stored before the call; OnPayResult later hands it the native result string unchanged.
        payCallback = callBack;
        try
        {
            jc.CallStatic("pay", orderId, payCode, productName, productDesc, price);
        }
        catch (System.Exception e)
        {
            Debuger.LogException(e);
        }
    }

    public void OnPayResult(string value)
    {
        payCallback(value);
    }

    public void OnExit(string value)
    {
        // When StringUtil.Empty reports the value empty, a two-button quit dialog opens; any other
        // value quits at once.
        if (StringUtil.Empty(value))
        {
            quitAlert = AlertPanel.Show(Language.GetStr("Common", "QuitGame"), AlertPanel.STYLE_TWO_BUTTON, delegate (AlertCloseEvent evt)
            {
                if (evt.detail == AlertPanel.YES)
                {
                    Application.Quit();
                }
                else
                {
                    // Clearing quitAlert on No lets the next Escape press in Update open the
                    // dialog again.
                    quitAlert = null;
                }
            });
        }
        else
        {
            Application.Quit();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // quitAlert is non-null while the dialog is open, so repeated Escape presses are ignored
        // until it closes.
        if (Input.GetKeyDown(KeyCode.Escape) && quitAlert == null)
        {
            try
            {
                jc.CallStatic("exitGame");
            }
            catch (System.Exception e)
            {
                Debuger.LogException(e);
                // If the native exit call throws, the in-game quit dialog is shown instead.
                OnExit(null);
            }
        }
    }
    #endregion
    /// <summary>
    /// Creates a new GameObject on first use, which runs Awake and sets up the Java class before
    /// native calls are made.
    /// </summary>
    public static SDKUtil GetInstance()
    {
        if (instance == null)
        {
            // Naming the object "SDKUtil" fixes the name that Awake passes to the native class.
            instance = new GameObject("SDKUtil").AddComponent<SDKUtil>();
        }
        return instance;
    }
}
