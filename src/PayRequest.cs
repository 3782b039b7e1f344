/*
 * Builds payment requests. WXOrder sends the current user under "i" to the WeChat Pay order path,
 * and Reward sends it to the reward path. Each method returns the request after Send.
 */
using UnityEngine;
using LitJson;

public class PayRequest:HttpRequest
{
    #region "微信支付"
    public static PayRequest WXOrder()
    {
        ValsaNor.URLRequestData parms = new ValsaNor.URLRequestData(true);
        parms.Add("i", Session.myUserId);
        var request = new PayRequest();
        request.m = "/pay/wxpay";
        request.Send(parms, false);
        return request;
    }
    /// <summary>
    /// 领取元宝
    /// </summary>
    public static PayRequest Reward()
    {
        ValsaNor.URLRequestData parms = new ValsaNor.URLRequestData(true);
        // This path takes the user id under the full key "user_id" instead of a short key.
        parms.Add("user_id",Session.myUserId);
        var request = new PayRequest();
        request.m = "/pay/get_reward";
        request.Send(parms, false);
        return request;
    }
    #endregion
}
