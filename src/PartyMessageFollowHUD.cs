/*
 * A message bubble that follows a transform. ShowMessage sets upper-left text and the target, then
 * calls Show.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class PartyMessageFollowHUD : FollowHUD
{
    public Text contentTxt;

    public void ShowMessage(string message, Transform followTarget)
    {
        contentTxt.alignment = TextAnchor.UpperLeft;
        contentTxt.text = message;
        this.followTarget = followTarget;
        Show();
    }

    public static T Create<T>() where T: PartyMessageFollowHUD
    {
        var hud = ResourceManager.Instantiate<T>("Prefab/UI/HUD", "PartyMessageFollowHUD", MainCanvas.GetBottom());
        // Each subclass is made from the same prefab, so the text is found by the child name
        // "ContentTxt", which the prefab must contain.
        hud.contentTxt = hud.transform.Find("ContentTxt").GetComponent<Text>();
        return hud;
    }
}
