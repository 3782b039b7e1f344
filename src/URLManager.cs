/*
 * Loads key/value settings from the server on demand and caches them in one dictionary held by the
 * singleton. GetAnnounceURL and GetSFS answer from the cache when the key is present. Otherwise
 * they send a config request and answer after it returns, with empty values if the key is still
 * missing. Clear empties the cache, so the next call asks the server again.
 */
using LitJson;
using UnityEngine;
using ValsaNor;
using L = ValsaNor.Language;

/// <summary>
/// url管理类
/// </summary>
public class URLManager {
    
    public const string PACK_TYPE_KEY = "pack_type"; //包类型

    public const string MAIL_URL_KEY = "mail_url";  //反馈邮箱
    public const string IOS_ALIPAY_KEY = "ios_alipay"; //是否能支付宝支付
    public const string ANNOUNCE_URL_KEY = "announce_url";  //公告地址
    public const string BUNDLE_URL_KEY = "bundle_url";  //资源包下载地址
    public const string SFS_IP_KEY = "sfs_ip";        //SFS地址
    public const string SFS_PORT_KEY = "sfs_port";        //SFS端口
    
    private DictList<string, string> dictList;

    private static URLManager instance = null;
    public URLManager()
    {
        dictList = new DictList<string, string>();
    }

    /// <summary>
    /// 清空数据。每次切换网络时
    /// </summary>
    public void Clear()
    {
        dictList.Clear();
    }

    public void GetAnnounceURL(CallBackUtil.StringCallBack callBack)
    {
        // Two calls made before the first reply each send their own config request.
        if (dictList.ContainsKey(ANNOUNCE_URL_KEY))
        {
            callBack(dictList.GetValueByKey(ANNOUNCE_URL_KEY));
        }
        else
        {
            Request(() =>
            {
                if (dictList.ContainsKey(ANNOUNCE_URL_KEY))
                    callBack(dictList.GetValueByKey(ANNOUNCE_URL_KEY));
                else
                    callBack(string.Empty);
            });
        }
    }

    public delegate void SFSCallBack(string ip, int port);
    public void GetSFS(SFSCallBack callBack)
    {
        if (dictList.ContainsKey(SFS_IP_KEY))
        {
            callBack(dictList.GetValueByKey(SFS_IP_KEY), dictList.GetValueByKey(SFS_PORT_KEY).ToInt());
        }
        else
        {
            Request(() =>
            {
                // After a failed request or a reply with no ip, the callback gets an empty ip and
                // port 0, which ServerConnection.Connect reports as a connect failure.
                string ip=string.Empty;
                int port=0;
                if(dictList.ContainsKey(SFS_IP_KEY))
                {
                    ip=dictList.GetValueByKey(SFS_IP_KEY);
                    port=dictList.GetValueByKey(SFS_PORT_KEY).ToInt();
                }
                callBack(ip, port);
            });
        }
    }

    
    private void Request(CallBackUtil.SimpleCallBack callBack)
    {
        ConfigRequest.GetConfig().ResultEvent.AddListener((success,json)=>{
            if(success)
            {
                // The reply is read as an array "l" of objects with "key" and "val"; every pair
                // goes into the cache, so one request fills all keys at once.
                JsonData list = json["l"];
                for (int i = 0; i < list.Count; i++)
                {
                    JsonData item = list[i];
                    string key = item.ToString("key");
                    string val = item.ToString("val");
                    dictList.Add(key, val);
                }
            }
            // Runs after both success and failure, so the waiting getter reads the cache either
            // way.
            callBack();
        });
    }

    public static URLManager GetInstance()
    {
        // Created on first use with no lock; Clear empties this instance's cache rather than
        // replacing the instance.
        if (instance == null)
            instance = new URLManager();
        return instance;
    }
}
