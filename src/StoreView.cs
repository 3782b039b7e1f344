/// <summary>
/// Shop-class version of the inherited list. Awake wires the ListView delegates, loads ControlData
/// of the Shop class and reloads. Rows are renderers holding their ControlData, selecting a row
/// does nothing, and ScrollTo uses the base offset 3.5.
/// </summary>
public class StoreView : ControlView {

    protected override void Awake() {
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;
        controlDatas = ControlManager.GetDataList(ControlData.ControlClass.Shop);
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
