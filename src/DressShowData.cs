/*
 * Holds one outfit-show entry read from a LitJson object. The constructor reads the id, owner id
 * and avatar data once, then calls Set for the rest. Set can run again on the same object to
 * refresh the text, the five scores, their averages, the likes and the liked flag in place, as
 * DressShowManager.Set does.
 */
using ValsaNor;
using UnityEngine;
using LitJson;

public class DressShowData
{
	public int id;
	public long userId;

	public string nickname;

	public string title;
	public string content;

	public int score1;
	public int score2;
	public int score3;
	public int score4;
	public int score5;
	public int scoreTotal;
	public int numScored;
	public float sa1;
	public float sa2;
	public float sa3;
	public float sa4;
	public float sa5;
	public float sat;

	public int likes;
	public int comments;
	public bool liked;

	/// <summary>
	/// DressShowManager keeps one cached list per value of this enum and fetches Mine through a
	/// separate request.
	/// </summary>
	public enum Sort
	{
		Total, Cute, Elegance, Lively, Pure, Resplendent, Mine
	}

	public AvatarData avatarData;
	public DressShowData(JsonData json)
	{
		id = JsonUtil.ToInt(json, "id");
		userId =JsonUtil.ToLong(json, "user_id");
		avatarData = new AvatarData(json);
		Set(json);
	}

	public void Set(JsonData json)
	{
		nickname = JsonUtil.ToString(json, "nickname");

		title = JsonUtil.ToString(json, "title");
		content = JsonUtil.ToString(json, "content");

		score1 = JsonUtil.ToInt(json, "score1");
		score2 = JsonUtil.ToInt(json, "score2");
		score3 = JsonUtil.ToInt(json, "score3");
		score4 = JsonUtil.ToInt(json, "score4");
		score5 = JsonUtil.ToInt(json, "score5");
		scoreTotal = JsonUtil.ToInt(json, "score_total");
		numScored = JsonUtil.ToInt(json, "num_scored");
		sa1 = JsonUtil.ToFloat(json, "sa1");
		sa2 = JsonUtil.ToFloat(json, "sa2");
		sa3 = JsonUtil.ToFloat(json, "sa3");
		sa4 = JsonUtil.ToFloat(json, "sa4");
		sa5 = JsonUtil.ToFloat(json, "sa5");
		sat = JsonUtil.ToFloat(json, "sat");
		likes = JsonUtil.ToInt(json, "likes");
		comments = JsonUtil.ToInt(json, "comments");
		// Only the number 1 counts as liked; 0 or any other value gives false.
		liked = JsonUtil.ToInt(json, "liked") == 1;
	}

}
