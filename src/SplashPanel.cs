/*
 * Pop-up that plays the "Logo" sound effect on Start; Create places it under the main canvas.
 */
using UnityEngine;

public class SplashPanel : PopUpPanel
{
	void Start ()
    {
        SoundManager.PlayEffect("Logo", 1f);
	}
	
	public static SplashPanel Create()
    {
        return PopUpManager.AddPopUp<SplashPanel>("Prefab/UI/Splash/SplashPanel", MainCanvas.instance.transform);
    }
}
