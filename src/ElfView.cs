/// <summary>
/// List view for ControlData of the Elf class. Awake wires the ListView delegates, loads the data
/// and reloads. Each row is a renderer from CreateItemRenderer holding its ControlData, selecting a
/// row does nothing, and ScrollTo uses the base offset 3.5.
/// </summary>
public class ElfView : ControlView {

    protected override void Awake() {
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;
        controlDatas = ControlManager.GetDataList(ControlData.ControlClass.Elf);
        listView.Reload();
    }

    private void ItemSelected(ItemRenderer itemRenderer) {
    }

    private ItemRenderer ItemRendererForPosition(int position) {
        ControlData controlData = controlDatas[position];
        ItemRenderer itemRenderer = listView.CreateItemRenderer(string.Empty);
        itemRenderer.data = controlData;
        return itemRenderer;
    }

    private int GetItemCount() {
        return controlDatas.Count;
    }
}
