/*
 * Builds the social requests for comments, private messages, buddy lists and buddy search. Each
 * static method fills a ValsaNor.URLRequestData with short single-letter keys, creates a new
 * BuddyRequest, sets its m field to a server path, calls Send and returns the request so the
 * caller can handle the reply. Most methods send the current user from Session.myUserId under "u".
 * AddComment and GetComment instead put the target user there.
 */
using UnityEngine;
using LitJson;

public class BuddyRequest:HttpRequest
{
    /// <summary>
    /// Sent as its numeric value, with Garden as 0 and PrivateMessage as 1, so reordering the
    /// members changes what the server receives.
    /// </summary>
    public enum CommentType
    {
        Garden,//花园留言
        PrivateMessage,//私信
    }

    #region "评论操作"
    /// <summary>
    /// 留言
    /// </summary>
    /// <param name="targetId">留言目标，可以是自己，也可以是其他用户</param>
    /// <param name="content">留言内容</param>
    /// <param name="type">留言类型</param>
    public static BuddyRequest AddComment(long targetId, string content, CommentType type)
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", targetId);
        parms.Add("c", Session.myUserId);
        parms.Add("i", content);
        // GetHashCode on an int-backed enum returns its underlying value, so this sends 0 for
        // Garden and 1 for PrivateMessage.
        parms.Add("t", type.GetHashCode());
        var request = new BuddyRequest();
        request.m = "/comment/comment";
        request.Send(parms, false);
        return request;
    }
    /// <summary>
    /// Fetches one page of comments for targetId and, unlike AddComment, doesn't send the current
    /// user.
    /// </summary>
    public static BuddyRequest GetComment(long targetId, int page, CommentType type)
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", targetId);
        parms.Add("p", page);
        parms.Add("t", type.GetHashCode());
        var request = new BuddyRequest();
        request.m = "/comment/index";
        request.Send(parms, false);
        return request;
    }
    /// <summary>
    /// Private messages go under the fixed PrivateMessage type. The current user goes under "u" and
    /// the other party under "c", the reverse of how AddComment fills those keys.
    /// </summary>
    public static BuddyRequest GetPrivateMessage(long targetId, int page)
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        parms.Add("c", targetId);
        parms.Add("p", page);
        parms.Add("t", CommentType.PrivateMessage.GetHashCode());
        var request = new BuddyRequest();
        request.m = "/comment/find";
        request.Send(parms, false);
        return request;
    }
    #endregion

    #region "好友相关"
    /// <summary>
    /// GetApplyList, GetBuddyList and RecommendList send the same single parameter and differ only
    /// in the path.
    /// </summary>
    public static BuddyRequest GetApplyList()
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        var request = new BuddyRequest();
        request.m = "/buddy/blist";
        request.Send(parms, false);
        return request;
    }
    public static BuddyRequest GetBuddyList()
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        var request = new BuddyRequest();
        request.m = "/buddy/index";
        request.Send(parms, false);
        return request;
    }
    /// <summary>
    /// ApplyBuddy, DeleteBuddy and AgreeBuddy share one shape, with the current user as "u" and the
    /// other user as "b", and differ only in the path.
    /// </summary>
    public static BuddyRequest ApplyBuddy(long buddyId)
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        parms.Add("b", buddyId);
        var request = new BuddyRequest();
        request.m = "/buddy/apply";
        request.Send(parms, false);
        return request;
    }
    public static BuddyRequest DeleteBuddy(long buddyId)
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        parms.Add("b", buddyId);
        var request = new BuddyRequest();
        request.m = "/buddy/remove";
        request.Send(parms, false);
        return request;
    }
    public static BuddyRequest AgreeBuddy(long buddyId)
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        parms.Add("b", buddyId);
        var request = new BuddyRequest();
        request.m = "/buddy/agree";
        request.Send(parms,false);
        return request;
    }
    #endregion

    #region "搜索相关"
    public static BuddyRequest RecommendList()
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        var request = new BuddyRequest();
        request.m = "/buddy/recommend";
        request.Send(parms, false);
        return request;
    }
    /// <summary>
    /// The nickname text goes under "n" as given, and the matches come back through the returned
    /// request.
    /// </summary>
    public static BuddyRequest Find(string nick)
    {
        var parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        parms.Add("n", nick);
        var request = new BuddyRequest();
        request.m = "/buddy/like";
        request.Send(parms, false);
        return request;
    }
    #endregion
}
