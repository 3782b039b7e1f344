/*
 * Shows the splash panel and moves to Loading when it closes; also fetches the ads and SDK
 * singletons.
 */
using UnityEngine;
using ValsaNor;

public class GameSplashHandler : GameHandler
{
    public override void Begin()
    {
        SplashPanel.Create().Closed.AddListener(() => parentController.SetState(GameController.GameState.Loading));

        AdsManager manager = AdsManager.GetInstance();
        SDKUtil sdkUtil = SDKUtil.GetInstance();
    }
}
