/*
 * Keeps at most one progress popup open through a static instance.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class ProgressPanel : PopUpPanel
{
    static ProgressPanel instance;

	public ProgressPanel()
    {
    }

    private void Awake()
    {
    }

    public override void Close()
    {
        // Cleared before the base close, so a later Show or Hide does not close this panel again.
        instance = null;
        base.Close();
    }

    public static void Show(string text = null)
    {
        // A panel already open is closed before a new one replaces it.
        if(instance != null)
            instance.Close();
        instance = PopUpManager.AddPopUp<ProgressPanel>("Prefabs/UI/ProgressPanel");
    }

    public static void Hide()
    {
        if(instance != null)
            instance.Close();
    }


}
