/*
 * Popup that loads another save by its ID. Confirm sends the entered ID to UserRequest.LoadBack,
 * and OnLoaded either replaces the local save with the returned data and switches the game to
 * Loading, or shows the failure text in the alert label.
 */
using ValsaNor;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChangeIDPanel : PopUpPanel
{
	public Text title;
	public Text alert;
	public Text confirm;
	public Text cancel;

	public Text input;
	public InputField inputid;
	public Button CancelBtn;
	public Button ConfirmBtn;

	public static ChangeIDPanel Create ()
	{
		return PopUpManager.AddPopUp<ChangeIDPanel> ("Prefab/UI/Setting/ChangeIDPanel", null);
	}

	private void Awake ()
	{
		title.text = Language.GetStr ("UI", "La_Tit");
		confirm.text = Language.GetStr ("UI", "Bb_ConfirmLab");
		cancel.text = Language.GetStr ("UI", "Da_CancelLab");
		input.text = Language.GetStr ("UI", "La_Placeholder");
		CancelBtn.onClick.AddListener (OnCancelClick);
		ConfirmBtn.onClick.AddListener (OnConfirmClick);
		alert.text = string.Empty;
	}

	public void OnConfirmClick ()
	{
		// Empty input and a failed load both show the same "La_Lab1" text.
		if (StringUtil.Empty (inputid.text)) {
			alert.text = Language.GetStr ("UI", "La_Lab1");
		} else {
			alert.text = Language.GetStr ("UI", "L_Downloading");
            UserRequest.LoadBack(inputid.text).ResultEvent.AddListener(OnLoaded);
		}
        
        SoundManager.PlayEffect("BtnClip");
    }

    void OnLoaded(bool success, JsonData json)
    {
        if (success)
        {
            alert.text = Language.GetStr("UI", "La_Lab0");
            inputid.text = string.Empty;
            // The save payload is read from the response's "l" field and handed to SaveManager
            // before the state switches to Loading.
            string data = JsonUtil.ToString(json, "l");
            Debuger.Log(data);
            SaveManager.mySaveData.Init(data);
            GameController.instance.SetState(GameController.GameState.Loading);
        }
        else
        {
            alert.text = Language.GetStr("UI", "La_Lab1");
        }
    }

    public void OnCancelClick ()
	{
		this.Close ();
		SoundManager.PlayEffect ("CloseClip");
	}
}
