/*
 * Popup that collects an email address and submits it with the player's save ID for backup. Awake
 * localizes the labels, fills the code label from the save ID and disables both buttons, and
 * Update re-enables them once the animator allows it. Confirm checks the address before calling
 * SettingRequest.Backup, and OnBackupSent shows the outcome and closes the panel when that alert
 * is dismissed.
 */
using System.Text.RegularExpressions;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class BackupPanel : PopUpPanel
{
		public Text title;
		public Text confirm;
		public Text cancel;
	
		public Text mailaddress;
		public Text code ;
    public InputField Mailaddress;
		public Button CancelBtn;
		public Button ConfirmBtn;
	
		/// <summary>
		/// Accepts an address with optional whitespace around it, a local part starting with
		/// letters, digits, underscores or hyphens, and a last domain label of 2 to 5 word
		/// characters.
		/// </summary>
		Regex address = new Regex (@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");
		Animator anim;
	
		public static BackupPanel Create ()
		{
			return PopUpManager.AddPopUp<BackupPanel> ("Prefab/UI/Setting/BackupPanel", null);
		}
	
	private void Awake(){
		title.text = Language.GetStr ("UI", "Ld_Title");
		confirm.text = Language.GetStr ("UI", "Bb_ConfirmLab");
		cancel.text = Language.GetStr ("UI", "Da_CancelLab");
		mailaddress.text = Language.GetStr ("UI", "Lb_Placeholder0");
		// The "%NUM%" token in the localized text becomes the loaded save ID, and this same label
		// text is what SendBackup submits.
		code.text = Language.GetStr ("UI", "Ld_PlaceHolder").Replace("%NUM%", SaveManager.mySaveData.LoadID());
		CancelBtn.onClick.AddListener (OnCancelClick);
		ConfirmBtn.onClick.AddListener (OnConfirmClick);
		ConfirmBtn.GetComponent<Button> ().enabled = false;
		CancelBtn.GetComponent<Button> ().enabled = false;
		anim = this.gameObject.GetComponent<Animator>();
	}

	void  Update() {
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
		// Buttons unlock when layer 0 is in the "FadeIn" state or the current state's normalized
		// time is past 1.0, meaning more than one full length has played.
		if(info.IsName("FadeIn") || info.normalizedTime>1.0) {
			ConfirmBtn.GetComponent<Button> ().enabled = true;
			CancelBtn.GetComponent<Button> ().enabled = true;
		}
	}
		public void OnConfirmClick ()
		{
			SendBackup ();	
		}

		private void SendBackup ()
		{
			// Empty input is checked first, so it gets its own message rather than the regex
			// failure message.
			if (Mailaddress.text == string.Empty) {
				AlertPanel.Show (Language.GetStr ("UI", "Lb_Send2"), AlertPanel.STYLE_ONE_BUTTON);
				SoundManager.PlayEffect ("BubbleClip");
			} else if (!address.IsMatch (Mailaddress.text)) {
				AlertPanel.Show (Language.GetStr ("UI", "Lb_Send3"), AlertPanel.STYLE_ONE_BUTTON);
				SoundManager.PlayEffect ("BubbleClip");
			} else {
				//backup
				SettingRequest.Backup (Mailaddress.text, code.text ,OnBackupSent);
				SoundManager.PlayEffect ("BtnClip");
			}
		}

		void OnBackupSent(bool value) {
			// A failed send shows the network error, and the panel closes when the alert is
			// dismissed.
			AlertPanel.Show (Language.GetStr ("UI", value ? "Lb_Send0" : "AG_ConnectError"), AlertPanel.STYLE_ONE_BUTTON, (AlertCloseEvent evt) => {
				Close ();
			});
		}

		public void OnCancelClick ()
		{
			this.Close ();
			SoundManager.PlayEffect ("CloseClip");
		ConfirmBtn.onClick.RemoveAllListeners ();
			CancelBtn.onClick.RemoveAllListeners ();
		}
}
