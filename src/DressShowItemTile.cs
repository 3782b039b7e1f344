/*
 * Displays one show entry in the list and opens its detail panel. SetData swaps the avatar and the
 * praise display for an entry, or clears them when given null. Clicking the tile copies the entry
 * into a DressShowDetailData, closes DressShowPanel and opens DressShowDetailRatePanel from its
 * Closed event. The praise button toggles the like locally and sends a like request. Listeners are
 * added in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DressShowItemTile : MonoBehaviour {

	public Button praiseBtn;
	public Button shareBtn;
	public Text praiseTxt;
	public Transform avatarParent;
	DressShowData data;
	DBAvatar avatar;
	void Awake () 
	{
		GetComponent<Button>().onClick.AddListener(OnClick);
		praiseBtn.onClick.AddListener(OnPraiseClick);
		shareBtn.onClick.AddListener(OnShareButtonClick);
	}
	void OnDestroy()
	{
		GetComponent<Button>().onClick.RemoveListener(OnClick);
		praiseBtn.onClick.RemoveListener(OnPraiseClick);
		shareBtn.onClick.RemoveListener(OnShareButtonClick);
	}

	public void SetData(DressShowData data)
	{
		this.data = data;
		// The old avatar is removed before the null check, so a cleared tile shows none.
		if (avatar != null)
		{
			avatar.Remove();
			avatar = null;
		}
		
		if (data == null)
		{
			praiseTxt.text = string.Empty;
			praiseBtn.GetComponent<Image>().color = Color.white;
			return;
		}
		avatar = DBAvatar.Create(data.avatarData, true);
		avatar.autoJump = true;
		avatar.state = DBAvatar.State.Idle;
		avatar.transform.SetParent(avatarParent);
		avatar.transform.localScale = Vector3.one * 4;
		avatar.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 225, 0);
		praiseTxt.text = data.likes.ToString();
		Color32 praiseColor;
		if (data.liked)
		{ praiseColor = new Color32(0xF5, 0x7B, 0xA4, 0xff); }
		else
		{ praiseColor = new Color32(0xff, 0xff, 0xff, 0xff); }
		praiseBtn.GetComponent<Image>().color = praiseColor;
	}

	public void OnClick()
	{
		// A cleared tile (a short last row) has no outfit to open.
		if (data == null)
			return;
		// score1 to score5 become the cute, grace, vivid, simple and glory sums, and sa1 to sa5
		// become their averages. dressShowData is this same object, so like changes made on the
		// detail panel are written to this entry.
		DressShowDetailData dressShowDetailData = new DressShowDetailData();
		dressShowDetailData.dressShowId = data.id;
		dressShowDetailData.title = data.title;
		dressShowDetailData.playerNickname = data.nickname;
		dressShowDetailData.cuteRateNum = data.score1;
		dressShowDetailData.graceRateNum = data.score2;
		dressShowDetailData.vividRateNum = data.score3;
		dressShowDetailData.simpleRateNum = data.score4;
		dressShowDetailData.gloryRateNum = data.score5;
		dressShowDetailData.numScored = data.numScored;
		dressShowDetailData.cuteRate = data.sa1;
		dressShowDetailData.graceRate = data.sa2;
		dressShowDetailData.vividRate = data.sa3;
		dressShowDetailData.simpleRate = data.sa4;
		dressShowDetailData.gloryRate = data.sa5;
		dressShowDetailData.content = data.content;

		dressShowDetailData.avatarData = data.avatarData;
		dressShowDetailData.dressShowData = data;
		DressShowPanel.instance.Close();
		DressShowPanel.instance.Closed.AddListener(() =>
		{
			var panel = DressShowDetailRatePanel.Create();
			panel.Show(dressShowDetailData);
		});
		SoundManager.PlayEffect("BtnClip");
	}

	public void OnPraiseClick()
	{
		if (data == null)
			return;
		int showId=data.id;
		Color32 likedColor = new Color32(0xF5, 0x7B, 0xA4, 0xff);
		Color32 unlikedColor = new Color32(0xFF, 0xFF, 0xFF, 0xff);
		// The button colour stands for the liked state, and a colour matching neither value leaves
		// everything unchanged. The request's result is not awaited, so the local count stays as
		// set.
		if (praiseBtn.GetComponent<Image>().color == likedColor)
		{
			praiseBtn.GetComponent<Image>().color = unlikedColor;
			data.liked = false;
			data.likes--;
			praiseTxt.text = data.likes.ToString();
            ShowRequest.Like(showId);
		}
		else if (praiseBtn.GetComponent<Image>().color == unlikedColor)
		{
			praiseBtn.GetComponent<Image>().color = likedColor;
			data.likes++;
			data.liked = true;
			praiseTxt.text = data.likes.ToString();
            ShowRequest.Like(showId);
		}
		SoundManager.PlayEffect("BtnClip");
	}



	public void OnShareButtonClick()
	{
		// Only plays the button sound.
		SoundManager.PlayEffect("BtnClip");
	}
}
