/*
 * Draws one chat message into a text and an icon: a self label or bracketed nickname prefix, then
 * either the text or, when content is empty, the emoji sprite named after the emoji value.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyMessageUtil
{
	public static void Display(PartyMessageData messageData, Text contentTxt, Image contentIcon)
	{
		string content = string.Empty;

		if (messageData.playerId == Session.connection.userId)
		{
			content = ValsaNor.Language.GetStr("UI", "X_Self") + ":";
		}
		else
		{
			content = "[" + messageData.playerNickname + "]:";
		}

		if (string.IsNullOrEmpty(messageData.content))
		{
			contentIcon.gameObject.SetActive(true);
			contentIcon.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", messageData.emoj.ToString());
		}
		else
		{
			contentIcon.gameObject.SetActive(false);
			content += messageData.content;
		}

		contentTxt.text = content;
	}
}
