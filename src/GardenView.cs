/*
 * Control view for Garden data with a second ListView of active skills. Awake stores the static
 * instance, wires the delegates of both lists, loads both data lists and reloads both. Selecting a
 * skill uses it and plays a sound, while selecting a garden row does nothing.
 */
using System.Collections.Generic;
using ValsaNor;

public class GardenView : ControlView {
    public ListView skillView;
    private List<SkillData> skillDataList;
    public static GardenView instance;

    protected override void Awake() {
        // The static instance holds whichever GardenView ran Awake last.
        instance = this;
        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;
        skillView.getItemCountDelegate = GetSkillItemCount;
        skillView.itemRendererForPositionDelegate = SkillItemRendererForPosition;
        skillView.itemSelectedDelegate = SkillItemSelected;
        controlDatas = ControlManager.GetDataList(ControlData.ControlClass.Garden);
        skillDataList = ConfigHelper.GetManager<SkillManager>().GetActiveSkills();
        listView.Reload();
        skillView.Reload();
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

    private void SkillItemSelected(ItemRenderer itemRenderer) {
        SkillData skillData = itemRenderer.data as SkillData;
        ControlManager.UseSkill(skillData);
        SoundManager.PlayEffect("SkillClip", 1);
    }

    private ItemRenderer SkillItemRendererForPosition(int position) {
        ItemRenderer itemRenderer = skillView.CreateItemRenderer(string.Empty);
        itemRenderer.data = skillDataList[position];
        return itemRenderer;
    }

    private int GetSkillItemCount() {
        return skillDataList.Count;
    }

    /// <summary>
    /// With offset 2.5, 10 items and row 3 give 1 - 3/7.5 = 0.6, against about 0.54 with the base
    /// offset of 3.5.
    /// </summary>
    protected override float GetScrollOffset() {
        return 2.5f;
    }
}
