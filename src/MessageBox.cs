/*
 * Shows a shared message popup with up to two rows, each made of optional left text, an icon and
 * right text. Both Show overloads reuse one static instance, creating it through PopUpManager only
 * when the field is null, then fill the top row; the longer overload also fills the bottom row.
 * Awake hides every element, so a row that is never filled stays hidden.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : PopUpPanel
{
	public Text topLeftTxt;
	public Image topIcon;
	public Text topRightTxt;

	public Text bottomLeftTxt;
	public Image bottomIcon;
	public Text bottomRightTxt;
	
	/// <summary>
	/// Kept across calls so that repeated Show calls update the same popup instead of adding
	/// another.
	/// </summary>
	private static MessageBox instance;

	void Awake()
	{
		topLeftTxt.gameObject.SetActive(false);
		topIcon.gameObject.SetActive(false);
		topRightTxt.gameObject.SetActive(false);

		bottomLeftTxt.gameObject.SetActive(false);
		bottomIcon.gameObject.SetActive(false);
		bottomRightTxt.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each part is shown only when it is given: an empty left or right string (as judged by
	/// StringUtil.Empty) or a null icon hides that element, so a later call with fewer parts hides
	/// what an earlier call showed.
	/// </summary>
	void ShowTop(string left, Sprite icon, string right)
	{
		if (StringUtil.Empty(left))
		{
			topLeftTxt.gameObject.SetActive(false);
		}
		else
		{
			topLeftTxt.gameObject.SetActive(true);
			topLeftTxt.text = left;
		}

		if (StringUtil.Empty(right))
		{
			topRightTxt.gameObject.SetActive(false);
		}
		else
		{
			topRightTxt.gameObject.SetActive(true);
			topRightTxt.text = right;
		}
		
		if (icon != null)
		{
			topIcon.gameObject.SetActive(true);
			topIcon.sprite = icon;
		}
		else
		{
			topIcon.gameObject.SetActive(false);
		}
	}

	void ShowBottom(string left, Sprite icon, string right)
	{
		if (StringUtil.Empty(left))
		{
			bottomLeftTxt.gameObject.SetActive(false);
		}
		else
		{
			bottomLeftTxt.gameObject.SetActive(true);
			bottomLeftTxt.text = left;
		}

		if (StringUtil.Empty(right))
		{
			bottomRightTxt.gameObject.SetActive(false);
		}
		else
		{
			bottomRightTxt.gameObject.SetActive(true);
			bottomRightTxt.text = right;
		}
		
		if (icon != null)
		{
			bottomIcon.gameObject.SetActive(true);
			bottomIcon.sprite = icon;
		}
		else
		{
			bottomIcon.gameObject.SetActive(false);
		}
	}

	public static MessageBox Show(string topLeft, Sprite topIcon, string topRight)
	{
		if (instance == null)
		{
			instance = PopUpManager.AddPopUp<MessageBox>("Prefab/UI/Public/MessageBox");
		}

		instance.ShowTop(topLeft, topIcon, topRight);
		return instance;
	}

	public static MessageBox Show(string topLeft, Sprite topIcon, string topRight, string bottomLeft, Sprite bottomIcon, string bottomRight)
	{
		MessageBox messageBox = Show(topLeft, topIcon, topRight);
		messageBox.ShowBottom(bottomLeft, bottomIcon, bottomRight);
		return messageBox;
	}
}
