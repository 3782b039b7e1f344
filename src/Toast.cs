/*
 * Single reusable toast message: Show creates the instance on first use, sets the text and starts
 * a 3-second display, and Update clears the animator's "Show" flag once that time has passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
    public static Toast instance;
    public Text text;
    public float tiemr;
    public float duration;

    private void Update()
    {
        tiemr += Time.deltaTime;

        // Once the duration has passed, the flag is set to false on every frame until Show is
        // called again.
        if(tiemr>=duration){
            this.gameObject.GetComponent<Animator>().SetBool("Show", false);
        }
    }

    public static void Show(string message)
    {
        if(Toast.instance == null){
            Toast.instance = Toast.Create();
        }

        Toast.instance.GetComponent<Animator>().SetBool("Show", true);
        // Resetting the timer means a new message shown during a display restarts the full 3
        // seconds.
        Toast.instance.tiemr = 0;
        Toast.instance.duration = 3f;
        Toast.instance.text.text = message;
    }

    public static Toast Create()
    {
        return ResourceManager.Instantiate("Prefab/UI/Public", "Toast", MainCanvas.GetMiddle()).GetComponent<Toast>();
    }
}
