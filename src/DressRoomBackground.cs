/*
 * A pop-up panel for the dress room. Create instantiates its prefab under the game container. Show
 * records the panel as the static instance and looks up the $PlayerAnchor transform.
 */
using UnityEngine;

public class DressRoomBackground : PopUpPanel
{
    public static DressRoomBackground instance;

    public Transform playerAnchor;

    public override void Show()
    {
        instance = this;
        base.Show();
        playerAnchor = DynamicObjFinder.Find(this, "$PlayerAnchor");
    }

    public static DressRoomBackground Create()
    {
        return ResourceManager.Instantiate<DressRoomBackground>("Prefab/DressRoom", "DressRoomBackground",
                GameContainer.GetContainer());
    }
}
