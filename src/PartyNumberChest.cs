/*
 * A number-guess chest built like the flower one. Initialize copies the data and id and sets the
 * icon. Clicks show an out-of-chance alert while disabled and otherwise open the guess panel with
 * this chest's data.
 */
using UnityEngine;
using ValsaNor;

public class PartyNumberChest : PartyGuessChest
{
    public PartyNumberChest()
    {
        
    }
    
    public PartyNumberChest Initialize(PartyChestData data)
    {
        this.data = data;
        chestId = data.chestId;
        icon.sprite = ResourceManager.Get<Sprite>("Sprite/Icon", "数字宝箱");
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
