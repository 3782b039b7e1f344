using UnityEngine;
using LitJson;

public class MailRequest:HttpRequest
{
    /// <summary>
    /// The player's mail not yet handed out; the server hands each mail out once.
    /// </summary>
    public static MailRequest GetList()
    {
        ValsaNor.URLRequestData parms = new ValsaNor.URLRequestData(true);
        parms.Add("u", Session.myUserId);
        var request = new MailRequest();
        request.m = "/mail/index";
        request.Send(parms, false);
        return request;
    }
}
