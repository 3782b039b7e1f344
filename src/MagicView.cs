/*
 * Fills the inherited list with ControlData of the Magic class. Awake sets the ListView delegates
 * before loading the data and reloading. Each row is a renderer carrying its ControlData, and
 * selecting a row does nothing.
 */
using ValsaNor;

public class MagicView : ControlView {

    protected override void Awake() {
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;
        controlDatas = ControlManager.GetDataList(ControlData.ControlClass.Magic);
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
