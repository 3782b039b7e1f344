/*
 * Renders one pending friend application as a list row, showing the applicant's nickname and how
 * long ago they were online. Accept and Refuse clicks are forwarded to whichever owner set the
 * callbacks.
 */
using System;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class ApplicantItem : ItemRenderer
{
	public Text nameTxt;

	public Text lastonlineTxt;

	public Button AcceptBtn;

	public Button RefuseBtn;

	/// <summary>
	/// Set by the owning list; the row passes itself so the owner can read its data. While left
	/// null, clicks do nothing.
	/// </summary>
	public Action<ApplicantItem> onClickAccept;

	public Action<ApplicantItem> onClickRefuse;

	public ApplicantItem()
	{
	}

	private void Awake()
	{
		AcceptBtn.onClick.AddListener(OnClickAccept);
		RefuseBtn.onClick.AddListener(OnClickRefuse);
		// Refreshes the last-online text every second, so the relative time keeps counting while
		// the row exists.
		Timer.Add(base.gameObject, UpdateTime, 1f);
	}

	private void OnDestroy()
	{
		AcceptBtn.onClick.RemoveListener(OnClickAccept);
		RefuseBtn.onClick.RemoveListener(OnClickRefuse);
	}

	public override object data
	{
		get
		{
			return base.data;
		}
		set
		{
			// A value that is not FriendData is still stored but leaves the labels unchanged.
			base.data = value;
			FriendData friendData = value as FriendData;
			if (friendData != null)
			{
				nameTxt.text = friendData.nick;
				lastonlineTxt.text = friendData.GetLastOnline();
			}
		}
	}

	private void OnClickAccept()
	{
		if (this.onClickAccept != null)
		{
			this.onClickAccept.Invoke(this);
		}
	}

	private void OnClickRefuse()
	{
		if (this.onClickRefuse != null)
		{
			this.onClickRefuse.Invoke(this);
		}
	}

	private void UpdateTime()
	{
		if (data != null)
		{
			FriendData friendData = data as FriendData;
			if (friendData != null)
			{
				lastonlineTxt.text = friendData.GetLastOnline();
			}
		}
	}
}
