/*
 * A nickname label that follows a transform, made from the HUD prefab in the bottom canvas layer.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class NicknameFollowHUD : FollowHUD
{
    public Text nicknameTxt;

    public static NicknameFollowHUD Create()
    {
        return ResourceManager.Instantiate("Prefab/UI/HUD", "NicknameFollowHUD", MainCanvas.GetBottom()).GetComponent<NicknameFollowHUD>();
    }

    /// <summary>
    /// FollowHUD's Update keeps the label on the target.
    /// </summary>
    public static NicknameFollowHUD Create(string nickname, Transform followTarget)
    {
        var hud = Create();
        hud.nicknameTxt.text = nickname;
        hud.followTarget = followTarget;
        return hud;
    }
}
