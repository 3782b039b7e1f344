/*
 * Walks a list of dresses one at a time. A detail panel opens for the first entry, and each
 * purchase equips and saves the dress, removes it from the caller's list and opens the next.
 * Closing a panel without buying ends the chain.
 */
using System.Collections.Generic;
using ValsaNor;

public class DressRoomBuyHelper {
    List<DressData> dressDatas;
    PopUpPanel parentPanel;

    public DressRoomBuyHelper(List<DressData> dressDatas, PopUpPanel parentPanel) {
        this.dressDatas = dressDatas;
        this.parentPanel = parentPanel;
        ShowNext();
    }

    void ShowNext() {
        if(dressDatas.Count == 0) return;
        DressRoomDetailPanel.Create(dressDatas[0], OnBuyed, parentPanel);
    }

    void OnBuyed(DressData dressData) {
        DressRoomPanel.instance.SetClothes(dressData);
        DressRoomPanel.instance.listView.Reload();
        DressRoomPanel.instance.SetClothes(dressData);
        DressRoomPanel.instance.SaveAvatarData();
        dressDatas.Remove(dressData);
        ShowNext();
    }
}
