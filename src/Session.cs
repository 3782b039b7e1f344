/*
 * Static hub for the local player's session. myUserData, and myUserId through it, read from
 * SaveManager.mySaveData, while gardenLevel and coinPerPerson are computed on each read from the
 * ability and control managers.
 */
using ValsaNor;

public class Session
{
    #region 角色信息

    /// <summary>
    /// 服务器给予的随机自动生成的[账户Id]，相当于[玩家hash值]（hash值：服务器端唯一）
    /// </summary>
    public static string sdkUserId;

    /// <summary>
    /// 玩家id
    /// </summary>
    public static long myUserId
    {
        get
        {
            return myUserData.id;
        }
    }

    /// <summary>
    /// 玩家个人信息
    /// </summary>
    public readonly static UserData myUserData = new UserData();

    /// <summary>
    /// 获取花园等级
    /// </summary>
    public static int gardenLevel
    {
        get { return ConfigHelper.GetManager<AbilityManager>().GetGardenData().GetLevel(); }
    }

	public static GameEvent GardenLevelChanged = new GameEvent();

    /// <summary>
    /// 人均每分钟金币数量
    /// </summary>
    public static double coinPerPerson
    {
        get {
            return ControlManager.GetCoinPersonNow();
        }
    }

	#endregion

    #region 通讯对象

    public static ServerConnection connection
    {
        get
        {
            return _connection;
        }
    }

    /// <summary>
    /// One connection object is created with the class and shared through the read-only connection
    /// property.
    /// </summary>
    private static ServerConnection _connection = new ServerConnection();

	#endregion
}
