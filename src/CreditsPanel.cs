/*
 * Popup showing the localized credits text, closed by its one button, which also drops its
 * listener.
 */
using ValsaNor;
using UnityEngine.UI;

public class CreditsPanel : PopUpPanel {
	public Text creditscontent;
	public Button closebtn;
	
	public static CreditsPanel Create ()
	{
		return PopUpManager.AddPopUp<CreditsPanel> ("Prefab/UI/Setting/CreditsPanel", null);
	}
	
	private void Awake ()
	{
		creditscontent.text = Language.GetStr ("UI", "Lc_CreditsContent");
		closebtn.onClick.AddListener (closebtnclick);
	}

	/// <summary>
	/// Closes first, then removes the click listener so the handler is not kept on the button.
	/// </summary>
	private void closebtnclick (){
		this.Close ();
		closebtn.onClick.RemoveAllListeners ();
	}
}
