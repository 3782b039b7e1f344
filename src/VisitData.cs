/*
 * Collects other players' gardens for visiting. While syncing is active, VisitManager requests a
 * random saved garden every two seconds and stops requesting once more than five are held. Visit
 * charges the coin cost, loads the chosen user's save, stores it in targetData and switches the
 * game to the Visit state.
 */
using System.Collections.Generic;
using ValsaNor;

//需要探访的数据
public class VisitData
{
    //赞数
    public int praise;
    //探访的用户Id
    public long userId;
    //探访的花园数据
    public GardenData gardenData;
}

//其他玩家的数据管理器
public class VisitManager:UnityEngine.MonoBehaviour
{
    public static VisitManager instance;

    /// <summary>
    /// Both fields are static, so they outlive any one manager; Recycle does not clear them.
    /// </summary>
    public static List<VisitData> visitDatas = new List<VisitData>();
    public static VisitData targetData;

    float timer;
    float duration;

    public void Show()
    {
        instance = this;
        this.timer = 0;
        this.duration = 2f;
    }

    public void Recycle()
    {
        Destroy(this);
    }

    public static VisitManager Create()
    {
        VisitManager visitManager = 
            Garden.instance.gameObject.AddComponent<VisitManager>();
        visitManager.Show();
        return visitManager;
    }

    void Update()
    {
        if(!SyncManager.GetInstance().isSync())
        {
            return;
        }

        // Requests stop once more than five gardens are held, but a response still pending can add
        // one more.
        if (visitDatas.Count > 5)
        {
            return;
        }

        this.timer += UnityEngine.Time.deltaTime;

        if(this.timer < this.duration)
        {
            return;
        }

        // The timer is reset before the request, so the next request comes two seconds later
        // whether or not this one has answered.
        this.timer = 0;
        SaveManager.RequestRandom(RandomCallback);
    }

    void RandomCallback(SaveData saveData, int praise, long userId)
    {
        // A null save is ignored and adds nothing to the list.
        if (saveData == null)
        {
            return;
        }

        VisitData visitData = new VisitData();
        visitData.gardenData = new GardenData(saveData);
        visitData.praise = praise;
        visitData.userId = userId;
        visitDatas.Add(visitData);
    }

    //点击到访按钮
    public static void Visit(long userId)
    {
        var cost = ValsaNor.ConfigHelper.GetManager<VisitConfigManager>().GetVisitCost();
        Price price = new Price(Price.PriceType.Coin, cost);

        // Coins are paid before loading; if the load fails the payment is given back.
        if (!Session.myUserData.CheckAndPay(price, null))
        {
            return;
        }

        UserRequest userReq = UserRequest.Load(userId.ToString());
        userReq.ResultEvent.AddListener((success, json) =>
        {
            if (success == false)
            {
                Session.myUserData.SpendCoin(-price.value);
                return;
            }

            // The response JSON's l field holds the save data string and its p field the praise
            // count.
            SaveData saveData = new SaveData(JsonUtil.ToString(json, "l"));
            int praise = JsonUtil.ToInt(json, "p");
            targetData = new VisitData();
            targetData.gardenData = new GardenData(saveData);
            targetData.praise = praise;
            targetData.userId = userId;

            // targetData is assigned before the state change, so the Visit state already sees the
            // loaded garden.
            GameController.instance.SetState(GameController.GameState.Visit);

        });
    }
}
