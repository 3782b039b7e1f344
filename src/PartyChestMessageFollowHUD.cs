/*
 * Centers the message text and plays "Display" in place of the base Show, which is not called;
 * this undoes the upper-left alignment that ShowMessage sets.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class PartyChestMessageFollowHUD : PartyMessageFollowHUD
{
    public override void Show()
    {
        contentTxt.alignment = TextAnchor.MiddleCenter;
        GetComponent<Animator>().Play("Display", 0, 0);
    }
}
