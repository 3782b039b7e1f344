using System;
using UnityEngine;
/// <summary>
/// Manage the dress-show's data.
/// </summary>
public class DressShowDetailData
{

    public int dressShowId;
    public string playerId;
    public string playerNickname;

    public string title;//the short description.
    public string content;//the total description.
    /// <summary>
    /// Count of praises, shown as-is by the edit panel.
    /// </summary>
    public int praise;// the number of people praise.
    //number of level to each factor.
    public int cuteRateNum;
    public int graceRateNum;
    public int vividRateNum;
    public int simpleRateNum;
    public int gloryRateNum;

    /// <summary>
    /// Scores are given per factor: a RateNum count and a Rate share. Neither is computed in this
    /// class.
    /// </summary>
    public int numScored;

    //xx%,rate a player of each factor.
    public Single cuteRate;
    public Single graceRate;
    public Single vividRate;
    public Single simpleRate;
    public Single gloryRate;

    /// <summary>
    /// The outfit; the edit panel copies it into the base avatarData on Show.
    /// </summary>
    public AvatarData avatarData;
    public DressShowData dressShowData;
}
