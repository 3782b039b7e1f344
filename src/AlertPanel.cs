/*
 * Builds and drives a modal message box with up to three buttons. The static Show overloads
 * instantiate the panel prefab on the top canvas layer and store a bit mask of buttons plus an
 * optional close callback. They hide each text, icon or button whose argument is null or whose bit
 * is clear. A click goes through OnClick, which reports the button's bit to the callback and then
 * closes the panel through the base popup flow.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class AlertCloseEvent
{
	public uint detail;
	public AlertPanel target;
}

public class AlertPanel : PopUpPanel
{
	public delegate void AlertPanelCloseDelegate(AlertCloseEvent evt);

	/// <summary>
	/// Button bits, combined with |: YES|NO is 3 and shows the confirm and cancel buttons, while
	/// YES|NO|CANCEL is 7 and shows all three.
	/// </summary>
	public const uint YES = 1;
	public const uint NO = 2;
	public const uint CANCEL = 4;
	/// <summary>
	/// Aliases of the same bits; BTN_CANCEL_OK and STYLE_TWO_BUTTON both equal 3.
	/// </summary>
	public const uint BTN_OK = YES, BTN_CANCEL_OK = YES | NO, STYLE_ONE_BUTTON = YES, STYLE_TWO_BUTTON = YES | NO;
	public static class enumAlertPanelButton { public const uint OK = YES, OK_CANCEL = YES | NO; }

	/// <summary>
	/// Bit mask of enabled buttons, set by Show; while it is 0 the label setters store text without
	/// showing it.
	/// </summary>
	public uint flags = 0;

	public Button yesBtn;
	public Button noBtn;
	public Button cancelBtn;

	public Text yesBtnText;
	public Text noBtnText;
	public Text cancelBtnText;

	public Text titleText;

	public Text contentTextTop;
	public Text contentTextBottom;
	public Image contentIcon1;
	public Image contentIcon2;
	public Text iconLabel1;
	public Text iconLabel2;

	protected float oldTextHeight=0;

	protected string _yesLabel;
	protected string _noLabel;
	protected string _cancelLabel;

	protected AlertPanelCloseDelegate closeHandler;

	public object data;

	public AlertPanel()
	{
	}

	private void Awake()
	{
		// Each button reports its own bit; the yes button plays the close sound, the others the
		// button sound.
		yesBtn.onClick.AddListener(() => { OnClick(YES); SoundManager.PlayEffect(SoundName.CloseClip); });
		noBtn.onClick.AddListener(() => { OnClick(NO); SoundManager.PlayEffect(SoundName.BtnClip); });
		cancelBtn.onClick.AddListener(() => { OnClick(CANCEL); SoundManager.PlayEffect(SoundName.BtnClip); });
		
		// These elements start hidden, and Show never turns them back on.
		iconLabel1.gameObject.SetActive(false);
		iconLabel2.gameObject.SetActive(false);
		contentIcon2.gameObject.SetActive(false);
	}

	public string yesLabel
	{
		get { return _yesLabel; }
		set
		{
			_yesLabel = value;

			// Writes through only when the yes bit is set, so a label assigned after Show replaces
			// the localized default that Show wrote.
			if ((flags & YES) != 0)
			{
				yesBtnText.text = value;
			}
		}
	}

	public string noLabel
	{
		get { return _noLabel; }
		set
		{
			_noLabel = value;

			if ((flags & NO) != 0)
			{
				noBtnText.text = value;
			}
		}
	}

	public string cancelLabel
	{
		get { return _cancelLabel; }
		set
		{
			_cancelLabel = value;

			if ((flags & CANCEL) != 0)
			{
				cancelBtnText.text = value;
			}
		}
	}

	/// <summary>
	/// Calls the handler before Close, so it runs while the panel is still open and can read target
	/// and detail, for example detail 2 for the no button.
	/// </summary>
	public virtual void OnClick(uint detail)
	{
		var closeEvent = new AlertCloseEvent();
		closeEvent.detail = detail;
		closeEvent.target = this;

		if (closeHandler != null)
		{
			closeHandler(closeEvent);
		}

		Close();
	}

	public static AlertPanel Show(string content, uint flags = YES, AlertPanelCloseDelegate closeHandler = null)
	{
        return Show(null, content, null, null, flags, closeHandler);
	}

    public static AlertPanel Show(string contentTop, string contentBottom, Sprite contentSprite, uint flags = YES, AlertPanelCloseDelegate closeHandler = null)
    {
        return Show(null, contentTop, contentBottom, contentSprite, flags, closeHandler);
    }

    public static AlertPanel Show(string title, string contentTop, string contentBottom, Sprite contentSprite, uint flags = YES, AlertPanelCloseDelegate closeHandler = null)
	{
        var panel = ResourceManager.Instantiate<AlertPanel>("Prefab/UI/Public", "AlertPanel", MainCanvas.GetTop());
        panel.flags = flags;
		panel.closeHandler = closeHandler;

        if(title == null)
            panel.titleText.gameObject.SetActive(false);
        else
            panel.titleText.text = title;

        if(contentTop == null)
            panel.contentTextTop.gameObject.SetActive(false);
        else
            panel.contentTextTop.text = contentTop;

        if(contentBottom == null)
            panel.contentTextBottom.gameObject.SetActive(false);
        else
            panel.contentTextBottom.text =  contentBottom;

        if(contentSprite == null)
            panel.contentIcon1.gameObject.SetActive(false);
        else
            panel.contentIcon1.sprite = contentSprite;

        // Each set bit shows its button with a localized default caption; the no and cancel
        // buttons both get the "Cancel" string.
        if ((flags & YES) == 0)
            panel.yesBtn.gameObject.SetActive(false);
        else
        {
            panel.yesBtn.gameObject.SetActive(true);
            panel.yesBtnText.text = Language.GetStr("Common", "Confirm");
        }
        if ((flags & NO) == 0)
            panel.noBtn.gameObject.SetActive(false);
        else
        {
            panel.noBtn.gameObject.SetActive(true);
            panel.noBtnText.text = Language.GetStr("Common", "Cancel");
        }

        if ((flags & CANCEL) == 0)
            panel.cancelBtn.gameObject.SetActive(false);
        else
        {
            panel.cancelBtn.gameObject.SetActive(true);
            panel.cancelBtnText.text = Language.GetStr("Common", "Cancel");
        }

		return panel;
	}

	private void OnDestroy()
	{
		// Drops the callback and the click listeners added in Awake.
		closeHandler = null;
		yesBtn.onClick.RemoveAllListeners();
		noBtn.onClick.RemoveAllListeners();
		cancelBtn.onClick.RemoveAllListeners();
	}
}
