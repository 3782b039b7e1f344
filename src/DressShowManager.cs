/*
 * Caches the show lists, one per Sort, each keyed by show id, and fills them page by page from the
 * server. RequestShowList answers from the cache when it already holds a full page and otherwise
 * fetches. RequestShowListMore asks for the next page, appends it and then raises ShowListUpdate
 * with the sort. The cache is static, and GetInstance creates the shared manager on first use.
 */
using ValsaNor;
using LitJson;

public class DressShowManager
{

    public GameIntEvent ShowListUpdate = new GameIntEvent();
    public const int NUM_PER_PAGE = 10;

    /// <summary>
    /// Static, yet each constructor call replaces it and so drops every cached list.
    /// </summary>
    private static DictList<DressShowData.Sort, DictList<int, DressShowData>> sortDictList;

    public DressShowManager()
    {
        sortDictList = new DictList<DressShowData.Sort, DictList<int, DressShowData>>();
    }
    static DressShowManager instance;
    public void RequestShowList(DressShowData.Sort sort)
    {
        var list = GetShowList(sort);
        if (NUM_PER_PAGE <= list.Count)
        {
            // For an int-backed enum, GetHashCode is its numeric value, so listeners get, for
            // example, 1 for Cute.
            ShowListUpdate.Invoke(sort.GetHashCode());
            return;
        }
        RequestShowListMore(sort);
    }

    public void RequestShowListMore(DressShowData.Sort sort)
    {

        DictList<int, DressShowData> list = GetShowList(sort);
        // Integer division picks the page: 0 entries ask for page 1, 10 entries for page 2, and 15
        // entries also for page 2.
        int page = list.Count / NUM_PER_PAGE + 1;
        if (sort == DressShowData.Sort.Mine)
        {
            var request = ShowRequest.GetMyList(page, string.Empty);
            request.ResultEvent.AddListener((success, json) =>
            {
                // On failure nothing is added and no update is raised.
                if (success)
                {
                    var array = json["list"];

                    for (int i = 0; i < array.Count; i++)
                    {
                        DressShowData data = new DressShowData(array[i]);
                        list.Add(data.id, data);
                    }

                    ShowListUpdate.Invoke(sort.GetHashCode());
                }
            });
        }
        else
        {
            var request = ShowRequest.GetList(sort, page);
            request.ResultEvent.AddListener((success, json) =>
            {
                if (success)
                {
                    var array = json["list"];
                    for (int i = 0; i < array.Count; i++)
                    {
                        DressShowData data = new DressShowData(array[i]);
                        list.Add(data.id, data);
                    }

                    ShowListUpdate.Invoke(sort.GetHashCode());
                }
            });
        }
    }

    public DictList<int, DressShowData> GetShowList(DressShowData.Sort sort)
    {

        DictList<int, DressShowData> list = sortDictList.GetValueByKey(sort);
        if (list == null)
        {
            list = new DictList<int, DressShowData>();
            sortDictList.Add(sort, list);
        }
        return list;
    }
    /// <summary>
    /// Only refreshes an entry already cached under this sort; unknown ids are ignored.
    /// </summary>
    public void Set(DressShowData.Sort sort, JsonData json)
    {
        var list = GetShowList(sort);
        int id = JsonUtil.ToInt(json, "id");
        DressShowData data = list.GetValueByKey(id);
        if (data != null)
            data.Set(json);
    }

    public static DressShowManager GetInstance()
    {
        if (instance == null)
            instance = new DressShowManager();
        return instance;
    }
}
