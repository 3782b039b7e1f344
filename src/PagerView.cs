/*
 * Clamps a one-based page number to the page count set by Init and shows it as text. It disables
 * the arrow button at each end and raises PageChangedEvent with the clamped page.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class PagerView : MonoBehaviour
{
	public Button leftBtn;
	public Button rightBtn;
	public Text pageTxt;
	public GameIntEvent PageChangedEvent = new GameIntEvent();
	private int m_CurrentPage;
	private int numPerPage, total;

	public void Init(int numPerPage, int total)
	{
		this.numPerPage = numPerPage;
		this.total = total;
	}

	/// <summary>
	/// 上一页
	/// </summary>
	public void Prev()
	{
		SetPage(currentPage - 1);
	}

	/// <summary>
	/// 下一页
	/// </summary>
	public void Next()
	{
		SetPage(currentPage + 1);
	}

	public void SetPage(int page)
	{
		// For example, 25 items at 10 per page give ceil(2.5) = 3 pages; 0 items still give 1
		// page.
		int totalPage = Mathf.Max(Mathf.CeilToInt(total/(float) numPerPage), 1);
		m_CurrentPage = Mathf.Clamp(page, 1, totalPage);
		pageTxt.text = "" + m_CurrentPage + " / " + totalPage;

		leftBtn.interactable = !(m_CurrentPage == 1);

		rightBtn.interactable = !(m_CurrentPage == totalPage);

		// Raised even when clamping leaves the page unchanged.
		PageChangedEvent.Invoke(m_CurrentPage);
	}

	public int currentPage
	{
		get { return m_CurrentPage; }
	}
}
