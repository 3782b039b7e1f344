/// <summary>
/// Shows the child View at viewIndex, hides the others through their visible flags and remembers
/// the shown one as currentView.
/// </summary>
public class ViewStack : View
{
	public View[] viewArr;
	protected override void Awake()
	{
		viewArr = new View[transform.childCount];
		for (int i = 0; i < viewArr.Length; i++)
		{
			UnityEngine.Transform child = transform.GetChild(i);
			View viewComponent = child.gameObject.GetComponent<View>();
			if (viewComponent != null)
			{
				viewArr[i] = viewComponent;
				// Deactivates each child at once, without its Hide animation; its visible flag is
				// still false.
				viewComponent.HideComplete();
			}
			else
			{
				Debuger.LogError("View [" + i + "] is empty");
			}
		}
	}

	private View _currentView;

	private int m_ViewIndex = -1;
	public int viewIndex
	{
		get { return m_ViewIndex; }
		set
		{
			if (m_ViewIndex == value)
			{
				return;
			}
			for (int i = 0; i < viewArr.Length; i++)
			{
				// An index matching no child, such as -1, hides every view.
				bool isShow = i == value;
				View view = viewArr[i];
				view.visible = isShow;
				if (isShow)
				{
					_currentView = view;
				}
			}
			m_ViewIndex = value;
		}
	}

	public View currentView
	{
		get { return _currentView; }
	}
}
