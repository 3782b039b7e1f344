/*
 * Static factories for user-account calls. Each one fills URLRequestData with short keys, creates
 * a UserRequest, sets its /user/ path in m, sends it and returns it. Login identifies the device
 * by Unity's deviceUniqueIdentifier plus an external id, while SdkLogin sends only the external
 * id. Save uploads the whole save as XML together with its version and the player's nickname.
 */
using System.Net.Mail;
using ValsaNor;
using LitJson;
using ValsaNor.Http;
using L = ValsaNor.Language;

public class UserRequest : HttpRequest {

    public UserRequest()
    {
        
    }

    public static UserRequest Login(string extId)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", UnityEngine.SystemInfo.deviceUniqueIdentifier);
        data.Add("e",extId);

        UserRequest request = new UserRequest();
        request.m = "/user/login";
        request.Send(data);
        return request;
    }

    public static UserRequest SdkLogin(string extId)
    {
        URLRequestData data = new URLRequestData();
        data.Add("e",extId);

        UserRequest request = new UserRequest();
        request.m = "/user/sdk_login";
        request.Send(data);
        return request;
    }

    public static UserRequest GetRandom()
    {
        URLRequestData data = new URLRequestData();
        // Sends only the current user id, under "i" rather than the "u" the other calls use.
        data.Add("i", Session.myUserId);

        UserRequest request = new UserRequest();
        request.m = "/user/rand";
        request.Send(data);
        return request;
    }

    public static UserRequest LoadMe()
    {
        // Loads by the serial number kept in the local save, not by Session.myUserId.
        return Load(SaveManager.mySaveData.LoadSerialNumber().ToString());
    }

    public static UserRequest LoadBack(string id)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", id);
        // Pairs the given id with the SDK's current user id under "e".
        data.Add("e", SDKUtil.GetInstance().userId);

        UserRequest request = new UserRequest();
        request.m = "/user/load_back";
        request.Send(data);
        return request;
    }

    public static UserRequest Load(string id)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u",id);

        UserRequest request = new UserRequest();
        request.m = "/user/load";
        request.Send(data);
        return request;
    }

    public static UserRequest Save()
    {
        URLRequestData data = new URLRequestData();
        data.Add("u",Session.myUserId);
        data.Add("n",Session.myUserData.nick);
        data.Add("v",SaveManager.mySaveData.LoadVersion());
        // The complete save XML goes into one field, so the request grows with the save.
        data.Add("l",SaveManager.mySaveData.GetSaveXml());

        UserRequest request = new UserRequest();
        request.m = "/user/save";
        request.Send(data);
        return request;
    }

    public static UserRequest Nick(string nick)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", Session.myUserId);
        data.Add("n", nick);

        UserRequest request = new UserRequest();
        request.m = "/user/nickname";
        request.Send(data);
        return request;
    }

    public static UserRequest SavePhone(string phone, string zone, string code)
    {
        URLRequestData data = new URLRequestData();
        // Phone, zone and code are sent as given, with no check here.
        data.Add("u", Session.myUserId);
        data.Add("p", phone);
        data.Add("z", zone);
        data.Add("c", code);

        UserRequest request = new UserRequest();
        request.m = "/user/phone";
        request.Send(data);
        return request;
    }

}
