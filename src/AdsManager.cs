/*
 * Forwards reward-video availability checks and playback to SDKUtil and passes the boolean result
 * to the caller's callback. GetInstance creates the hosting GameObject on first use and reuses it
 * afterwards.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    static AdsManager instance;
    void Start()
    {

    }
    public void IsReady(ValsaNor.CallBackUtil.BoolCallBack callBack)
    {
        SDKUtil.GetInstance().HasRewardVideo(value =>
        {
            callBack(value);
        });
    }

    public void ShowAd(ValsaNor.CallBackUtil.BoolCallBack callBack)
    {
        SDKUtil.GetInstance().ShowRewardVideo(value =>
        {
            callBack(value);
        });
    }

    public static AdsManager GetInstance()
    {
        if (instance == null)
        {
            instance = (new GameObject("AdsManager")).AddComponent<AdsManager>();
        }
        return instance;
    }
}
