/*
 * Plays the CountDown animation and passes its moments on to callbacks. The On methods have no
 * caller here and fit animation events; each one runs its Action only when it is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MinigamePrepareText : MonoBehaviour
{
    public Text txt;

    public Action onNumber3Start;
    public Action onNumber2Start;
    public Action onNumber1Start;
    public Action onTextStart;
    public Action onTextFinish;
    
    public void CountDown()
    {
        // Plays from the start of the state on layer 0.
        GetComponent<Animator>().Play("CountDown", 0);
    }

    public void OnNumber3Start()
    {
        if (onNumber3Start != null)
            onNumber3Start();
    }
    public void OnNumber2Start()
    {
        if (onNumber2Start != null)
            onNumber2Start();
    }
    public void OnNumber1Start()
    {
        if (onNumber1Start != null)
            onNumber1Start();
    }

    public void OnTextStart()
    {
        if (onTextStart != null)
            onTextStart();
    }

    public void OnTextFinish()
    {
        if (onTextFinish != null)
            onTextFinish();
    }
}
