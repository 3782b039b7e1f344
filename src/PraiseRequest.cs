/*
 * Builds like requests about a target. Both methods send the current user as "u" and targetId as
 * "t", and they differ only in the path.
 */
using UnityEngine;
using LitJson;

public class PraiseRequest:HttpRequest
{
    #region "点赞"
    public static PraiseRequest Praise(long targetId)
    {
        ValsaNor.URLRequestData parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        parms.Add("t", targetId);
        var request = new PraiseRequest();
        request.m = "/praise/click";
        request.Send(parms, false);
        return request;
    }
    public static PraiseRequest IsPraise(long targetId)
    {
        ValsaNor.URLRequestData parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        parms.Add("t", targetId);
        var request = new PraiseRequest();
        request.m = "/praise/target";
        request.Send(parms, false);
        return request;
    }
    #endregion
}
