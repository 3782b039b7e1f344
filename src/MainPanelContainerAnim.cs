/*
 * Slides a transform horizontally over half a second by adding itself as a temporary component.
 * Play sets the start and end x, and Update eases between them, then removes the component.
 */
using UnityEngine;
public class MainPanelContainerAnim : MonoBehaviour {
	private float timer;
	private float duration;
	private float origin;
	private float destination;

	#region static function

	public static void Play(Transform container, Transform reference, Transform anchor) {
		MainPanelContainerAnim panelContainerAnim = container.gameObject.AddComponent<MainPanelContainerAnim>();
		panelContainerAnim.origin = container.position.x;
		// The move distance is anchor x minus reference x. For example, a container at 100, an
		// anchor at 300 and a reference at 250 give a destination of 150.
		panelContainerAnim.destination = container.position.x + anchor.position.x - reference.position.x;
		panelContainerAnim.timer = 0;
		panelContainerAnim.duration = 0.5f;
	}

	#endregion

	#region private function

	private void Update() {
		timer += Time.deltaTime;
		if (timer >= duration) {
			transform.SetPositionX (destination);
			Destroy (this);
		}
		else {
			float t = timer / duration;
			float value = Mathf.Lerp (origin, destination, EaseUtil.GetPercent (t));
			transform.SetPositionX (value);
		}
	}

	#endregion
}
