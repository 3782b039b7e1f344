/*
 * Shows a countdown from 5 on a text while locking a canvas group. Play adds the component, shows
 * "5", disables interaction, raises isCD and restarts the CountDown animator state. The On…Start
 * methods step the digit down, and On1Finish hides the text, restores interaction, clears isCD and
 * removes the component.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
public class MainPanelVisitCountDownAnim : MonoBehaviour {
	/// <summary>
	/// Static and shared by all instances: it is true from Play until On1Finish.
	/// </summary>
	public static bool isCD;

	public Text text;

	public CanvasGroup canvas;

	#region inherit function

	private void On4Start() {
		text.text = "4";
	}

	private void On3Start() {
		text.text = "3";
	}

	private void On2Start() {
		text.text = "2";
	}

	private void On1Start() {
		text.text = "1";
	}

	private void On1Finish() {
		text.gameObject.SetActive (false);
		canvas.interactable = true;
		isCD = false;
		Destroy (this);
	}

	#endregion

	#region static function

	public static void Play(Text text, CanvasGroup canvas) {
		MainPanelVisitCountDownAnim panelVisitCountDownAnim = text.gameObject.AddComponent<MainPanelVisitCountDownAnim> ();
		panelVisitCountDownAnim.text = text;
		panelVisitCountDownAnim.canvas = canvas;
		panelVisitCountDownAnim.text.gameObject.SetActive (true);
		panelVisitCountDownAnim.text.text = "5";
		panelVisitCountDownAnim.canvas.interactable = false;
		isCD = true;
		// This needs an Animator on the text's object. A normalized time of 0 restarts the state
		// from its beginning.
		panelVisitCountDownAnim.GetComponent<Animator> ().Play("CountDown", 0, 0);
	}
	#endregion
}
