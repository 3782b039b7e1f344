/*
 * A panel that activates itself and plays a Show animation state, or plays Hide and ends
 * deactivated. isShown becomes true only when OnShowComplete runs.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class View : DGUI
{
	private bool m_Visible = false;
	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	public void Show()
	{
		isShown = false;
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		OnWillShow();
		Animator animator = GetComponent<Animator>();
		// Without an Animator, or if Play throws, completion runs at once; otherwise isShown stays
		// false until ShowComplete or OnShowComplete runs.
		if (animator != null)
		{
			try
			{
				animator.Play("Show", 0, 0);
			}
			catch (System.Exception e)
			{
				Debuger.LogWarning(e.Message);
				OnShowComplete();
			}
		}
		else
		{
			OnShowComplete();
		}
	}

	protected virtual void OnWillShow()
	{
	}

	public void ShowComplete()
	{
		OnShowComplete();
	}
	protected virtual void OnShowComplete()
	{
		isShown = true;
	}

	public bool isShown { get; private set; }

	public void Hide()
	{
		isShown = false;
		OnWillHide();
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			try
			{
				animator.Play("Hide", 0, 0);
			}
			catch (System.Exception e)
			{
				Debuger.LogWarning(e.Message);
				OnHideComplete();
			}
		}
		else
		{
			OnHideComplete();
		}
	}
	protected virtual void OnWillHide()
	{
	}

	public void HideComplete()
	{
		OnHideComplete();
	}
	protected virtual void OnHideComplete()
	{
		// Hiding ends by deactivating the GameObject; Show reactivates it first.
		gameObject.SetActive(false);
	}

	public bool visible
	{
		get { return m_Visible; }
		set
		{
			bool previous = m_Visible;
			m_Visible = value;
			// Only a change starts Show or Hide; m_Visible starts false, so a first false
			// assignment does nothing.
			if (previous == m_Visible)
			{
				return;
			}
			if (m_Visible)
			{
				Show();
			}
			else
			{
				Hide();
			}
			OnVisibleChanged();
		}
	}

	protected virtual void OnVisibleChanged()
	{

	}
}
