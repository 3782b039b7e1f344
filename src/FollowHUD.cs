/*
 * Each frame moves the HUD onto its follow target's world position; with no target, it stays where
 * it is.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class FollowHUD : PopUpPanel
{
    public Transform followTarget;

    private void Update()
    {
        if (followTarget == null)
        {
            return;
        }
        transform.position = followTarget.position;
    }
}
