/*
 * Browses dress-show entries, one sort per tab, with each tab index cast straight to a
 * DressShowData.Sort. Changing tab asks DressShowManager for that sort's list. The manager's
 * ShowListUpdate event then calls back with the sort, and the panel reloads its list view from the
 * manager's data for that sort. While the view is scrolled near its right end, FixedUpdate asks
 * for more entries, and isRequest blocks a second request until the callback arrives. Each list
 * row holds up to five entries.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
using UnityEngine.Events;

public class DressShowPanel : PopUpPanel
{
    public DressShowDetailData detailData;

    private static DressShowPanel _instance;
    public static DressShowPanel instance { get { return _instance; } }

    public ListView listView;
    public NavTab navTab;
    public Button closeButton;
    public RectTransform container;
    public ScrollRect scrollRect;

    public Button shareBtn;
    public Text shareLabel;

    /// <summary>
    /// Filled only in OnRequestCallback with the manager's list for the current sort; the row count
    /// and row contents are both read from it.
    /// </summary>
    private DictList<int, DressShowData> dressShowDict;

    /// <summary>
    /// Set when FixedUpdate asks for more entries and cleared by the next ShowListUpdate callback,
    /// so at most one such request is pending at a time.
    /// </summary>
    private bool isRequest;

    public static DressShowPanel Create()
    {
        return PopUpManager.AddPopUp<DressShowPanel>("Prefab/UI/DressShow/DressShowPanel");
    }

    public override void Show()
    {
        base.Show();
        _instance = this;


        // The order of these titles must match DressShowData.Sort, because OnNavTabChanged and
        // GetSort cast the tab index to a sort.
        navTab.SetTitles(new string[] {
            Language.GetStr("UI", "Pi_HomePage"),
            Language.GetStr("UI", "Pg_Cute"),
            Language.GetStr("UI", "Pg_Grace"),
            Language.GetStr("UI", "Pg_Vivid"),
            Language.GetStr("UI", "Pg_Simple"),
            Language.GetStr("UI", "Pg_Glory"),
            Language.GetStr("UI", "Pg_Mine")
        });
        titleTxt.text = Language.GetStr("UI", "Pi_Title");
        shareLabel.text = Language.GetStr("UI", "Pi_Share");

        navTab.NavTabChanged.AddListener(OnNavTabChanged);
        // This calls base.Close directly, so the close button skips this class's Close override
        // and its "PanelClose2" animation.
        closeButton.onClick.AddListener(() => {
            base.Close();
            SoundManager.PlayEffect("CloseClip");
        });
        shareBtn.onClick.AddListener(OnClickShare);

        DressShowManager.GetInstance().ShowListUpdate.AddListener(OnRequestCallback);

        listView.getItemCountDelegate = GetItemCount;
        listView.itemRendererForPositionDelegate = ItemRendererForPosition;
        listView.itemSelectedDelegate = ItemSelected;
        
    }

    private void OnDestroy()
    {
        _instance = null;
        navTab.NavTabChanged.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        shareBtn.onClick.RemoveAllListeners();
        DressShowManager.GetInstance().ShowListUpdate.RemoveListener(OnRequestCallback);
    }

    private void FixedUpdate()
    {
        if (isRequest)
        {
            return;
        }
        // Example: on a 1080-wide screen, with the container scrolled to x = -2000, the view ends
        // at 3080; a 3200-wide container then has 120 unseen, which is under 160, so more entries
        // are requested.
        var width = MainCanvas.GetScreen().sizeDelta.x;
        var viewportEnd = width + Mathf.Abs(container.anchoredPosition.x);
        if (container.rect.width - viewportEnd >= 160)
        {
            return;
        }
        isRequest = true;
        DressShowManager.GetInstance().RequestShowListMore(GetSort());
    }

    private void OnNavTabChanged(int index)
    {
        var sort = (DressShowData.Sort)index;
        DressShowManager.GetInstance().RequestShowList(sort);
        // The share button is shown only on the Mine tab.
        shareBtn.gameObject.SetActive(sort == DressShowData.Sort.Mine);
        SoundManager.PlayEffect("BtnClip");

        // The scroll goes back to the start so the newly chosen sort is seen from its first row.
        if (scrollRect.horizontalNormalizedPosition > 0)
        {
            scrollRect.horizontalNormalizedPosition = 0;
        }
    }

    private DressShowData.Sort GetSort()
    {
        return (DressShowData.Sort)navTab.navTabIndex;
    }

    private void OnRequestCallback(int hashcode)
    {
        isRequest = false;
        // An answer for another sort than the current tab's (a tab left while its page was
        // pending) is not shown.
        var sort = (DressShowData.Sort)hashcode;
        if (sort != GetSort())
        {
            return;
        }
        dressShowDict = DressShowManager.GetInstance().GetShowList(sort);
        listView.Reload();
    }

    /// <summary>
    /// Five entries per row, rounded up: 12 entries make 3 rows, and the last row holds 2.
    /// </summary>
    private int GetItemCount()
    {
        return Mathf.CeilToInt(dressShowDict.Count / 5f);
    }

    private ItemRenderer ItemRendererForPosition(int position)
    {
        ItemRenderer itemRenderer = listView.CreateItemRenderer(string.Empty);
        // Example: for row 2 with 12 entries, the offset is 10 and the count is min(5, 2) = 2, so
        // that row gets entries 10 and 11.
        var cacheOffset = position * 5;
        var cacheCount = Mathf.Min(5, dressShowDict.Count - cacheOffset);
        itemRenderer.data = dressShowDict.GetRange(cacheOffset, cacheCount);
        return itemRenderer;
    }

    private void ItemSelected(ItemRenderer itemRenderer)
    {
    }

    /// <summary>
    /// Runs the will-close steps itself. It plays "PanelClose2" when the animator has that state;
    /// otherwise it closes at once through OnPanelClosed.
    /// </summary>
    public override void Close()
    {
        WillClose.Invoke();
        OnWillClose();
        var animator = GetComponent<Animator>();
        var hasClose2 = (animator != null && animator.HasState(0, Animator.StringToHash("PanelClose2")));
        if (hasClose2)
        {
            animator.Play("PanelClose2", 0, 0f);
        }
        else
        {
            OnPanelClosed();
        }
    }

    /// <summary>
    /// Mirrors Close for showing: it fires WillShow and OnWillShow, then plays "PanelShow2", or
    /// calls OnPanelShown when there is no such state.
    /// </summary>
    public void Show2()
    {
        WillShow.Invoke();
        OnWillShow();
        var animator = GetComponent<Animator>();
        var hasShow2 = (animator != null && animator.HasState(0, Animator.StringToHash("PanelShow2")));
        if (hasShow2)
        {
            animator.Play("PanelShow2", 0, 0f);
        }
        else
        {
            OnPanelShown();
        }
    }

    public override void OnPanelClosed()
    {
        // The base closing step is deferred through DelayCall rather than run at once.
        DelayCall.Call(() => {
            base.OnPanelClosed();
        });
    }

    /// <summary>
    /// Switches the game to the dress room and calls base.OnPanelClosed directly, which skips both
    /// the close animation and the DelayCall deferral.
    /// </summary>
    private void OnClickShare()
    {
        GameController.instance.SetState(GameController.GameState.DressRoom);
        base.OnPanelClosed();
    }
}
