/*
 * Popup that sends an email address and a message through SettingRequest.Feedback. SendFeedback
 * checks, in order, for an empty field, an address the regex rejects and text identical to the
 * last submission, each with its own alert; only input passing all three is sent. The result
 * callback shows success or a connection error and closes the panel when the alert is dismissed.
 */
using System.Text.RegularExpressions;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackPanel : PopUpPanel
{
		public Text title;
		public Text confirm;
		public Text cancel;
	
		public Text mailaddress;
		public Text contenttext;
		public InputField Mailaddress;
		public InputField Content;
		public Button CancelBtn;
		public Button ConfirmBtn;
	
		/// <summary>
		/// Same address pattern as the backup panel: optional whitespace around a local part and a
		/// domain whose last label has 2 to 5 word characters.
		/// </summary>
		Regex address = new Regex (@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");
		public string lastFeedback = string.Empty;
	
		public static FeedbackPanel Create ()
		{
			return PopUpManager.AddPopUp<FeedbackPanel> ("Prefab/UI/Setting/FeedbackPanel", null);
		}
	
	private void Awake(){
		title.text = Language.GetStr ("UI", "Lb_Tit");
		confirm.text = Language.GetStr ("UI", "Bb_ConfirmLab");
		cancel.text = Language.GetStr ("UI", "Da_CancelLab");
		mailaddress.text = Language.GetStr ("UI", "Lb_Placeholder0");
		contenttext.text = Language.GetStr ("UI", "Lb_Placeholder");
		CancelBtn.onClick.AddListener (OnCancelClick);
		ConfirmBtn.onClick.AddListener (OnConfirmClick);
	}
	
		public void OnConfirmClick ()
		{
			SendFeedback ();	
		}
	
		private void SendFeedback ()
		{
			if (Mailaddress.text == string.Empty || Content.text == string.Empty) {
				AlertPanel.Show (Language.GetStr ("UI", "Lb_Send2"), AlertPanel.STYLE_ONE_BUTTON);
				SoundManager.PlayEffect ("BubbleClip");
			} else if (!address.IsMatch (Mailaddress.text)) {
				AlertPanel.Show (Language.GetStr ("UI", "Lb_Send3"), AlertPanel.STYLE_ONE_BUTTON);
				SoundManager.PlayEffect ("BubbleClip");
			} else if (Content.text == lastFeedback) {
				AlertPanel.Show (Language.GetStr ("UI", "Lb_Send1"), AlertPanel.STYLE_ONE_BUTTON);
				SoundManager.PlayEffect ("BubbleClip");
			} else {
				SettingRequest.Feedback (Mailaddress.text, Content.text, SendFeedbackResult);
				// Recorded as soon as the request is issued, before its result arrives, so the
				// same text is refused afterwards whatever the outcome.
				lastFeedback = Content.text;
				SoundManager.PlayEffect ("BtnClip");
			}
		}

		private void SendFeedbackResult (bool success)
		{
			// A failed send shows the network error; closing the alert closes the panel.
			AlertPanel.Show (Language.GetStr ("UI", success ? "Lb_Send0" : "AG_ConnectError"), AlertPanel.STYLE_ONE_BUTTON, (AlertCloseEvent evt) => {
				Close();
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
