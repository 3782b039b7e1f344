/*
 * Static factories for show requests. Each one fills URLRequestData with short keys, creates a
 * ShowRequest, sets its path m under /show/, sends it at once and returns it. Most calls name the
 * current player as Session.myUserId under "u". CommentList sends no user id, and Add uses
 * "user_id" and full-word keys. Add also turns each equipped avatar part into a dress id through
 * DressManager.
 */
using System.Net.Mail;
using ValsaNor;
using LitJson;
using ValsaNor.Http;
using L = ValsaNor.Language;

public class ShowRequest : HttpRequest
{

    public ShowRequest()
    {
        
    }
    

    public static ShowRequest GetList(DressShowData.Sort sort, int page)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", Session.myUserId);
        // The sort is sent as a number obtained through GetHashCode, not as its name.
        data.Add("s", sort.GetHashCode());
        data.Add("p", page);

        ShowRequest request = new ShowRequest();
        request.m = "/show/show_list";
        request.Send(data);
        return request;
    }

    public static ShowRequest GetMyList(int page,string targetId = "")
    {
        URLRequestData data = new URLRequestData();
        data.Add("mu", Session.myUserId);
        // An empty targetId, the default, queries the current player; "mu" carries the current
        // player either way.
        data.Add("u", StringUtil.Empty(targetId) ? Session.myUserId.ToString() : targetId);
        data.Add("p", page);

        ShowRequest request = new ShowRequest();
        request.m = "/show/show_list_user";
        request.Send(data);
        return request;
    }


    public static ShowRequest Add(string title,string content, AvatarData avatarData)
    {
        URLRequestData data = new URLRequestData();
        data.Add("user_id",Session.myUserId);
        data.Add("title",title);
        data.Add("content",content);
        DressManager dm = ConfigHelper.GetManager<DressManager>();
        // Each slot's armature is looked up in DressManager and its id converted with ToInt; coat
        // goes out as "clothes" and shoe as "shoes".
        data.Add("head", dm.GetDataByArmature(avatarData.head).id.ToInt());
        data.Add("headwear", dm.GetDataByArmature(avatarData.headwear).id.ToInt());
        data.Add("eyes", dm.GetDataByArmature(avatarData.eyes).id.ToInt());
        data.Add("mouth", dm.GetDataByArmature(avatarData.mouth).id.ToInt());
        data.Add("clothes", dm.GetDataByArmature(avatarData.coat).id.ToInt());
        data.Add("skirt", dm.GetDataByArmature(avatarData.skirt).id.ToInt());
        data.Add("shoes", dm.GetDataByArmature(avatarData.shoe).id.ToInt());
        data.Add("wing", dm.GetDataByArmature(avatarData.wing).id.ToInt());
        ShowRequest request = new ShowRequest();
        request.m = "/show/add";
        request.Send(data);
        return request;
    }

    public static ShowRequest Modify(int id ,string title, string content)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", Session.myUserId);
        // Here and in Delete, Score, Like and GetShow "s" carries the show id, while in GetList it
        // carries the sort.
        data.Add("s", id);
        data.Add("tl", title);
        data.Add("ct", content);

        ShowRequest request = new ShowRequest();
        request.m = "/show/modify";
        request.Send(data);
        return request;
    }

    public static ShowRequest Delete(int id)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", Session.myUserId);
        data.Add("s", id);

        ShowRequest request = new ShowRequest();
        request.m = "/show/delete";
        request.Send(data);
        return request;
    }

    public static ShowRequest Score(int id, int score1, int score2, int score3, int score4, int score5)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", Session.myUserId);
        data.Add("s", id);
        // The five scores are sent unchanged as s1 to s5, with no range check on the client.
        data.Add("s1", score1);
        data.Add("s2", score2);
        data.Add("s3", score3);
        data.Add("s4", score4);
        data.Add("s5", score5);

        ShowRequest request = new ShowRequest();
        request.m = "/show/score";
        request.Send(data);
        return request;
    }

    public static ShowRequest Like(int id)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", Session.myUserId);
        data.Add("s", id);

        ShowRequest request = new ShowRequest();
        request.m = "/show/like";
        request.Send(data);
        return request;
    }

    public static ShowRequest Comment(int showId, long targetId, string content)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", Session.myUserId);
        data.Add("s", showId);
        // targetId is a long and is sent as given, next to the show id under "s".
        data.Add("t", targetId);
        data.Add("c", content);

        ShowRequest request = new ShowRequest();
        request.m = "/show/comment";
        request.Send(data);
        return request;
    }

    public static ShowRequest GetShow(int showId)
    {
        URLRequestData data = new URLRequestData();
        data.Add("u", Session.myUserId);
        data.Add("s", showId);

        ShowRequest request = new ShowRequest();
        request.m = "/show/show";
        request.Send(data);
        return request;
    }

    /// <summary>
    /// Page defaults to 1; comments are listed by show and page only, with no user id.
    /// </summary>
    public static ShowRequest CommentList(int showId, int page = 1)
    {
        URLRequestData data = new URLRequestData();
        data.Add("s", showId);
        data.Add("p", page);

        ShowRequest request = new ShowRequest();
        request.m = "/show/comment_list";
        request.Send(data);
        return request;
    }

}
