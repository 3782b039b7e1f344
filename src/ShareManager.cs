/*
 * Shares a link or a screenshot through the ShareSDK component on the same GameObject. Awake sets
 * the static instance and OnDestroy clears it, and Start hooks OnShareResultHandler as the result
 * handler, so Share needs Start to have run. Both Share overloads set the WeChat approval-bypass
 * flags, refresh the platform config, fill a ShareContent with the same title, link and text, and
 * open the platform picker; results come back through the handler.
 */
using UnityEngine;
using System.Collections;
using ValsaNor;
using cn.sharesdk.unity3d;

public class ShareManager : MonoBehaviour
{

    #region 字段
    public ShareSDK ssdk;

    public const string URL_TAPTAP = "http://www.taptap.com/app/52648";
    public const string ICON_TAPTAP = "http://img.tapimg.com/market/lcs/a2f7a73747bd78fe75e4abee792b0a0f_360.png";

    static ShareManager instance;
    #endregion

    #region 方法
    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
        ssdk = gameObject.GetComponent<ShareSDK>();
        ssdk.shareHandler = OnShareResultHandler;
    }

    /// <summary>
    /// The result table is printed as JSON first; success adds one to the Share achievement and
    /// shows an alert, failure shows an alert, and cancel only prints.
    /// </summary>
    void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        print(MiniJSON.jsonEncode(result));
        if (state == ResponseState.Success)
        {
            AchieveManager am = ConfigHelper.GetManager<AchieveManager>();
            am.AddAchieveValue(AchieveData.AchieveType.Share, 1);
            AlertPanel.Show(Language.GetStr("Common", "ShareSuccess"), AlertPanel.STYLE_ONE_BUTTON, null);
        }
        else if (state == ResponseState.Fail)
        {
            AlertPanel.Show(Language.GetStr("Common", "ShareFail"), AlertPanel.STYLE_ONE_BUTTON, null);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }

    public void Share(string title, string info)
    {

        // The link share turns approval bypass off for WeChat and Moments, the image share turns
        // it on; RefreshPlatformConfig is called after the flags change.
        ssdk.devInfo.wechat.BypassApproval = false;
        ssdk.devInfo.wechatMoments.BypassApproval = false;
        ssdk.RefreshPlatformConfig();

        ShareContent content = new ShareContent();
        content.SetTitle(title);
        content.SetTitleUrl(URL_TAPTAP);
        content.SetSite(title);
        content.SetSiteUrl(URL_TAPTAP);
        content.SetUrl(URL_TAPTAP);
        content.SetImageUrl(ICON_TAPTAP);
        content.SetText(info);
        content.SetComment(info);

        // News type sends ICON_TAPTAP as a remote image, while the image overload sends the local
        // imgPath with the Image type.
        content.SetShareType((int)ContentType.News);

        content.SetEnableClientShare(true);

        ssdk.ShowPlatformList(null, content, 100, 100);
    }

    public void Share(string title, string info, string imgPath)
    {

        ssdk.devInfo.wechat.BypassApproval = true;
        ssdk.devInfo.wechatMoments.BypassApproval = true;
        ssdk.RefreshPlatformConfig();

        ShareContent content = new ShareContent();
        content.SetTitle(title);
        content.SetTitleUrl(URL_TAPTAP);
        content.SetSite(title);
        content.SetSiteUrl(URL_TAPTAP);
        content.SetUrl(URL_TAPTAP);
        content.SetImagePath(imgPath);
        content.SetText(info);
        content.SetComment(info);

        content.SetShareType((int)ContentType.Image);

        content.SetEnableClientShare(true);

        ssdk.ShowPlatformList(null, content, 100, 100);
    }
    #endregion

    /// <summary>
    /// Null before Awake and again after the component is destroyed.
    /// </summary>
    public static ShareManager GetInstance()
    {
        return instance;
    }
}
