/*
 * Defines a chat message's data and the list row that draws it; setting the row's data hands
 * drawing to PartyMessageUtil.Display when the value is a PartyMessageData.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class PartyMessageData
{
	// IN
	public int playerId;
	public string playerNickname;
	public string content;
	public DBAvatar.Emoji emoj;
	public System.DateTime sendTime;
}

public class PartyMessageItem : ItemRenderer
{
	public Text contentTxt;
	public Image contentIcon;

	private PartyMessageData messageData;

	public override object data
	{
		get
		{
			return base.data;
		}

		set
		{
			base.data = value;

			messageData = data as PartyMessageData;

			if (messageData != null)
			{
				PartyMessageUtil.Display(messageData, contentTxt, contentIcon);
			}
		}
	}
}
