/*
 * A plain "+number" text HUD in the bottom canvas layer, which fades out one second after it is
 * enabled; Recycle hands the object back through ResourceManager.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class SimpleFadeOutHUD : FadeOutHUD
{
    public Text text;

    private void Recycle()
    {
        ResourceManager.Recycle(gameObject);
    }

    public static SimpleFadeOutHUD Create()
    {
        return ResourceManager.Instantiate("Prefab/UI/HUD", "SimpleFadeOutHUD", MainCanvas.GetBottom()).GetComponent<SimpleFadeOutHUD>();
    }

    public static SimpleFadeOutHUD CreateNumber(int number)
    {
        var hud = Create();
        hud.text.text = "+" + number;
        return hud;
    }
}
