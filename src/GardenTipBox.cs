/*
 * A garden tip bubble with a random tip text, moved every frame onto the player's garden message
 * anchor.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class GardenTipBox : PopUpPanel
{
    public RectTransform rectTrans;

    public Text text;
    public override void Show()
    {
        base.Show();
        // Random.Range with int bounds excludes the maximum, so the keys run from Tip1 to Tip11.
        text.text = Language.GetStr("Tip", "Tip" + Random.Range(1, 12));
    }

    public static GardenTipBox Create()
    {
        return ResourceManager.Instantiate<GardenTipBox>("Prefab/UI/Garden", "TipBox", MainCanvas.GetBottom());
    }

    private void Update()
    {
        rectTrans.position = Garden.instance.player.gardenMessageAnchor.position;
    }
}
