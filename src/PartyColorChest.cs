/*
 * A flower-guess chest. Initialize stores the data and id and sets its icon. A click shows an
 * out-of-chance alert while the chest is disabled; otherwise it opens a guess panel with the
 * chest's data.
 */
using UnityEngine;

public class PartyColorChest : PartyGuessChest
{
    public PartyColorChest()
    {

    }
    
    public PartyColorChest Initialize(PartyChestData data)
    {
        this.data = data;
        chestId = data.chestId;
        icon.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", "花朵宝箱");
        return this;
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (disabled)
        {
            AlertPanel.Show(ValsaNor.Language.GetStr("UI", "Y_OutOfChance"));
        }
        else
        {
            ChestGuessPanel.Create().Show(data);
        }
    }
}
