/*
 * Shows a ControlData's icon, loaded from Sprite/Icon/ by icon name, on this object's Image; other
 * values leave the image unchanged.
 */
using static ValsaNor.CallBackUtil;
using UnityEngine;
using UnityEngine.UI;

public class GardenStateItem : ItemRenderer {

    public override object data {
        set {
            base.data = value;
            ControlData controlData = value as ControlData;
            if (controlData != null) {

                SpriteCache.GetSprite("Sprite/Icon/" + controlData.GetIcon(), controlData.GetIcon(), (Sprite sprite) => {
                    GetComponent<Image>().sprite = sprite;
                });
            }
        }
        get {
            return base.data;
        }

    }

}
