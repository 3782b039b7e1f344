/*
 * Tracks which child toggle is on and raises ToggleChangedEvent with its sibling index. The change
 * can come from SetIndex or from a click relayed by ToggleView.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class ToggleGroupView : MonoBehaviour
{
	public ToggleGroup toggleGroup;
	public GameIntEvent ToggleChangedEvent = new GameIntEvent();
	private ToggleView[] toggleViews;
	private int index = 0;

	void Awake()
	{
		if (toggleGroup == null)
		{
			toggleGroup = GetComponent<ToggleGroup>();
		}
		toggleViews = new ToggleView[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			toggleViews[i] = transform.GetChild(i).GetComponent<ToggleView>();
		}
	}

	void Start()
	{
		SetIndex(0);
	}

	void OnDestroy()
	{
		ToggleChangedEvent.RemoveAllListeners();
	}

	public void SetTitles(string[] titles)
	{
		for (int i = 0; i < toggleViews.Length; i++)
		{
			toggleViews[i].SetTitle(titles[i]);
		}
	}

	public void SetIndex(int index)
	{
		// The index is stored before the toggles change, so the onValueChanged calls these
		// assignments trigger see no new index and do not raise the event a second time.
		this.index = index;
		for (int i = 0; i < toggleViews.Length; i++)
		{
			toggleViews[i].toggle.isOn = i == index;
		}
		Debuger.LogWarning("SetIndex " + index);
		ToggleChangedEvent.Invoke(index);
	}

	public void OnToggleValueChanged(ToggleView toggleView)
	{
		if (toggleView.toggle.isOn)
		{
			// The sibling index serves as the toggle's index, matching the order in which Awake
			// filled toggleViews.
			int index = toggleView.transform.GetSiblingIndex();
			if (index != this.index)
			{
				this.index = index;
				Debuger.LogWarning("OnToggleValueChanged " + index);
				ToggleChangedEvent.Invoke(index);
			}
		}
	}
}
