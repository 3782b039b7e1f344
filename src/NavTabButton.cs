/*
 * A tab button that reports its index through OnClick when its Button is clicked. It shows its
 * selected state by playing an Animator state and by swapping the Image sprite. Awake needs a
 * Button and an Image on the same GameObject.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class NavTabButton : DGUI
{
	public CallBackUtil.IntegerCallBack OnClick;
	public Text label;
	private string _labelTxt;
	private Color labelColor;
	public Animator animator;
	private Sprite defaultSprite;
	public Sprite selectedSprite;

	public int index;
	private Image image;
	private Button button;

	protected virtual void Awake()
	{
		if (label == null)
		{
			label = GetComponentInChildren<Text>();
		}

		// Pushes text assigned before Awake into the label found above.
		labelTxt = labelTxt;

		if(label)
		{
			labelColor = label.color;
		}
			

		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}

		button = GetComponent<Button>();
		button.onClick.AddListener(OnButtonClick);

		image = GetComponent<Image>();

		defaultSprite = image.sprite;
	}

	public string labelTxt
	{
		get { return _labelTxt; }
		set
		{
			_labelTxt = value;
			if (label != null)
			{
				label.text = _labelTxt;
			}
		}
	}

	void OnButtonClick()
	{
		OnClick(index);
	}

	protected virtual void OnDestroy()
	{
		button.onClick.RemoveAllListeners();
	}

	protected virtual void OnEnable()
	{
		// Once selected has been assigned, the setter returns early here, so this line applies the
		// visuals only when nothing has set selected yet.
		selected = selected;
	}

	private bool m_Selected;
	private bool firstSelected = false;
	public virtual bool selected
	{
		get { return m_Selected; }
		set
		{
			bool previous = m_Selected;
			m_Selected = value;

			// The first assignment always applies the visuals, even when the value matches the
			// default false.
			if (!firstSelected)
			{
				firstSelected = true;
			}
			else if (previous == value)
			{
				return;
			}

			if (animator)
			{
				if (value)
				{
					// Playing from normalized time 0 restarts the state even if it is already
					// running.
					animator.Play("TabBtnEnabled", 0, 0.0f);
				}
				else
				{
					animator.Play("TabBtnDisabled", 0, 0.0f);
				}
			}

			if (selectedSprite && image != null)
			{
				if (value)
				{
					image.sprite = selectedSprite;
				}
				else
				{
					image.sprite = defaultSprite;
				}
			}
		}
	}
}
