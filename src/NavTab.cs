/*
 * Turns the non-separator children of tabContainer into NavTabButtons and keeps at most one of
 * them selected, with index -1 meaning none. A click or a navTabIndex assignment goes through
 * OnTabBtnClick. That method updates every button's selected flag, switches the linked ViewStack
 * to the same index and raises NavTabChanged.
 */
using System.Collections.Generic;
using ValsaNor;
using UnityEngine;

public class NavTab : DGUI
{
	public Transform tabContainer;
	public NavTabButton[] tabBtns;
	public ViewStack viewStack;
	private string[] titleArr;
	public GameIntEvent NavTabChanged = new GameIntEvent();
	
	/// <summary>
	/// int.MinValue marks that no tab has been chosen yet, so Start picks tab 0 only if nothing was
	/// set earlier.
	/// </summary>
	private int currentIndex = int.MinValue;

	protected virtual void Awake()
	{
		if (tabContainer == null)
		{
			tabContainer = transform;
		}

		List<Transform> tabTransformList = new List<Transform>();
		for(int i=0;i<tabContainer.childCount;i++)
		{
			Transform child = tabContainer.GetChild(i);
			// Children whose name contains Split are skipped, so a button's index counts only tab
			// children.
			if (child.name.Contains("Split"))
			{
				continue;
			}
			tabTransformList.Add(child);
		}

		tabBtns = new NavTabButton[tabTransformList.Count];
		for (int i = 0; i < tabBtns.Length; i++)
		{
			GameObject tabBtnGo = tabTransformList[i].gameObject;
			NavTabButton tabBtnComponent = tabBtnGo.GetComponent<NavTabButton>();
			if (tabBtnComponent == null)
			{
				tabBtnComponent = tabBtnGo.AddComponent<NavTabButton>();
			}
			tabBtnComponent.OnClick = OnTabBtnClick;
			tabBtnComponent.selected = false;
			tabBtnComponent.index = i;
			tabBtns[i] = tabBtnComponent;
		}
		SetTitles(titleArr);
	}

	protected virtual void Start()
	{
		if (currentIndex == int.MinValue)
		{
			navTabIndex = 0;
		}
	}

	protected virtual void OnDestroy()
	{
		NavTabChanged.RemoveAllListeners();
	}

	protected virtual void OnEnabled()
	{
		// Clearing to -1 first makes the following assignment differ from currentIndex, so the
		// same tab is applied again instead of returning early.
		int index = navTabIndex;
		OnTabBtnClick(-1);
		navTabIndex = index;
	}

	public void SetTitles(string[] titleArr)
	{
		this.titleArr = titleArr;
		if (titleArr == null)
		{
			return;
		}

		for (int i = 0; i < tabBtns.Length; i++)
		{
			// titleArr needs at least one entry per tab, or this indexer throws.
			tabBtns[i].labelTxt = titleArr[i];
		}
	}

	public int navTabIndex
	{
		get { return currentIndex; }
		set { OnTabBtnClick(value); }
	}

	public void UnSelected()
	{
		OnTabBtnClick(-1);
	}

	void OnTabBtnClick(int index)
	{
		if (currentIndex == index)
		{
			return;
		}

		for (int i = 0; i < tabBtns.Length; i++)
		{
			tabBtns[i].selected = i == index;
		}

		currentIndex = index;
		if (viewStack != null)
		{
			viewStack.viewIndex = currentIndex;
		}
		NavTabChanged.Invoke(index);
	}
}
