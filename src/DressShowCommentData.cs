/*
 * Holds one comment on a dress show. The JsonData constructor reads user_id, id, show_id,
 * nickname, content and create_time through JsonUtil, and the empty constructor leaves every field
 * at its default.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// 留言的数据
/// </summary>
public class DressShowCommentData
{
    public int id;
    public string showId;
    public long userId;
    public string nickname;
    public string content;
    public System.DateTime time;

    public DressShowCommentData()
    {
    }

    public DressShowCommentData(JsonData json)
    {
        this.userId = ValsaNor.JsonUtil.ToLong(json, "user_id");
        this.id = ValsaNor.JsonUtil.ToInt(json, "id");
        this.showId = ValsaNor.JsonUtil.ToString(json, "show_id");
        this.nickname = ValsaNor.JsonUtil.ToString(json, "nickname");
        this.content = ValsaNor.JsonUtil.ToString(json, "content");
        this.time = ValsaNor.JsonUtil.ToDateTime(json, "create_time");
    }
}
