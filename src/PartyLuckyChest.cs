/// <summary>
/// A chest that, after Initialize sets its data, id and icon, asks the server for its award through
/// MessageManager on every click, with no local check first.
/// </summary>
public class PartyLuckyChest : PartyChest
{
    public PartyLuckyChest()
    {

    }
    
    public PartyLuckyChest Initialize(PartyChestData data)
    {
        this.data = data;
        chestId = data.chestId;
        icon.sprite = ResourceManager.Get<UnityEngine.Sprite>("Sprite/Icon", "钻石宝箱");
        return this;
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        MessageManager.GetInstance().SendChestAward(chestId);
    }
}
