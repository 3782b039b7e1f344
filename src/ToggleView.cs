/*
 * Forwards every change of its Toggle, on or off, to the ToggleGroupView on its parent unless
 * another is assigned, and sets an optional title text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleView : MonoBehaviour
{
	public Text titleTxt;
	public Toggle toggle;
	public ToggleGroupView toggleGroupView;

	void Awake()
	{
		if (toggleGroupView == null)
		{
			toggleGroupView = transform.parent.GetComponent<ToggleGroupView>();
		}
		if (toggle == null)
		{
			toggle = GetComponent<Toggle>();
		}

		toggle.onValueChanged.AddListener(OnValueChanged);
	}

	void OnDestroy()
	{
		toggle.onValueChanged.RemoveAllListeners();
	}

	public void SetTitle(string value)
	{
		if (titleTxt != null)
		{
			titleTxt.text = value;
		}
	}

	public void OnValueChanged(bool isOn)
	{
		// The group ignores changes that turn the toggle off.
		toggleGroupView.OnToggleValueChanged(this);
	}
}
