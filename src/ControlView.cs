/*
 * Base list view that eases its ScrollRect toward a target row: ScrollTo turns a row index into a
 * vertical normalized position, and FixedUpdate lerps toward it each physics step until it is
 * within 0.001, then snaps and stops.
 */
using System.Collections.Generic;
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class ControlView : View {
    public ListView listView;
    public List<ControlData> controlDatas;
    public ScrollRect scrollRect;
    bool isMove;
    float endPosition;
    void FixedUpdate() {
        if(!isMove) return;
        if(Mathf.Abs(scrollRect.verticalNormalizedPosition - endPosition) < 0.001f) {
            Debug.Log(endPosition);
            scrollRect.verticalNormalizedPosition = endPosition;
            isMove = false;
        } else {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, endPosition, GameTime.deltaTime * 10f);
        }
    }

    public void ScrollTo(int position) {
        isMove = true;
        // The division is in float because the offset is a float. With 10 items, row 3 and offset
        // 3.5, the position is 1 - 3/6.5 ≈ 0.54, and results below 0 are raised to 0.
        endPosition = 1 - position / (controlDatas.Count - GetScrollOffset());
        endPosition = Mathf.Max(endPosition, 0);
    }

    protected virtual float GetScrollOffset() {
        return 3.5f;
    }
}
