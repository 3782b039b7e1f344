using static ValsaNor.CallBackUtil;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bonus icon cell in the full bonus list. Only the icon is set, and only when the data is a
/// ControlData.
/// </summary>
public class GardenStateDetailItem : ItemRenderer {

    public override object data {
        set {
            base.data = value;
            ControlData controlData = value as ControlData;
            if (controlData != null) {
                // The sprite may arrive after this renderer has been given other data, so only the
                // sprite of the data it still shows is set.
                SpriteCache.GetSprite("Sprite/Icon/" + controlData.GetIcon(), controlData.GetIcon(), (Sprite sprite) => {
                    if (base.data == controlData)
                        GetComponent<Image>().sprite = sprite;
                });
            }
        }
        get {
            return base.data;
        }

    }
}
