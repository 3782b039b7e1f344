/*
 * Tab button that, when selected, moves itself to the end of its parent's children so it draws
 * above sibling tabs, and plays a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ControllTabButton : NavTabButton
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override bool selected
    {
        get { return base.selected; }

        set
        {
            base.selected = value;

            if (value)
            {
                //激活后移动最后
                base.transform.SetAsLastSibling();
                SoundManager.PlayEffect("BtnClip");
            }
        }
    }

}
