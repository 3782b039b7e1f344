/*
 * A fading "+amount" HUD with a gold or red-diamond icon, placed in the bottom canvas layer;
 * Recycle hands the object back through ResourceManager.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class IconFadeOutHUD : FadeOutHUD
{
    public Image image;
    public Text text;

    private void Recycle()
    {
        ResourceManager.Recycle(gameObject);
    }

    public static IconFadeOutHUD Create()
    {
        return ResourceManager.Instantiate("Prefab/UI/HUD", "IconFadeOutHUD", MainCanvas.GetBottom()).GetComponent<IconFadeOutHUD>();
    }

    public static IconFadeOutHUD CreateGold(double number)
    {
        var hud = Create();
        hud.image.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", "Gold");
        // The "0" format rounds to a whole number, so 12.6 shows as "+13".
        hud.text.text = "+" + number.ToString("0");
        return hud;
    }
    public static IconFadeOutHUD CreateDiamond(double number)
    {
        var hud = Create();
        hud.image.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", "RedDiamond");
        hud.text.text = "+" + number.ToString("0");
        return hud;
    }
}
