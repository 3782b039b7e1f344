/*
 * Waits one second after each enable and then plays the animator's "FadeOut" state once. Enabling
 * the HUD again resets the timer, so the same object can fade out again.
 */
using ValsaNor;
using UnityEngine;

public class FadeOutHUD : MonoBehaviour
{
    float timer;
    bool isFadeOut;

    private void OnEnable()
    {
        timer = 1;
        isFadeOut = false;
    }

    private void Update()
    {
        if (isFadeOut)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer > 0)
        {
            return;
        }

        GetComponent<Animator>().Play("FadeOut", 0);
        isFadeOut = true;
    }
}
