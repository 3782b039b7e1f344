/*
 * Falling pickups that drift down each frame, call Recycle once below y = -10, and pass themselves
 * to onClick when clicked; the two subclasses differ only in the prefab they load into the game
 * container.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValsaNor;

public class DropAward : PopUpPanel, IPointerClickHandler
{
    public Action<DropAward> onClick;
    private bool isClosing = false;

    public void Update()
    {
        // Translate uses the object's own axes, so the pickup moves 5 units per second along its
        // local down direction.
        transform.Translate(Vector3.down * 5f * Time.deltaTime);
        if(transform.position.y < -10f)
        {
            Recycle();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // isClosing is set by Close and cleared by OnPanelClosed, so repeat clicks while the
        // pickup is closing are ignored.
        if (isClosing)
        {
            return;
        }
        Close();
        if (onClick == null)
        {
            return;
        }
        onClick(this);
    }
    public override void Close()
    {
        isClosing = true;
        base.Close();
    }
    public override void OnPanelClosed()
    {
        isClosing = false;
        base.OnPanelClosed();
    }
}

public class DropDiamond : DropAward
{
    public static DropDiamond Create()
    {
        return ResourceManager.Instantiate<DropDiamond>
            ("Prefab/Minigame", "DropDiamond", GameContainer.GetContainer());
    }
}
public class DropGold : DropAward
{
    public static DropGold Create()
    {
        return ResourceManager.Instantiate<DropGold>
            ("Prefab/Minigame", "DropGold", GameContainer.GetContainer());
    }
}
