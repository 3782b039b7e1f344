/*
 * Looks up the price formulas by fixed record ids ("1", "2" and "3") and evaluates them, using the
 * static per-person coin value or the garden level as variables.
 */
using ValsaNor;

public class CostManager : ConfigManager {
    public double ChangeNick() {
        // Changing the nickname costs nothing while no nickname is set yet.
        if(StringUtil.Empty(Session.myUserData.nick)) {
            return 0;
        }
        string fml = GetData<CostData>("1").fml;
        string coinPerson = ControlManager.GetStaticCoinPerson().ToString();
        return Auxiliary.FmlParse(fml,"c",coinPerson);
    }
    public double GetTryMakeupCoinPrice() {
        string fml = GetData<CostData>("2").fml;
        string coinPerson = ControlManager.GetStaticCoinPerson().ToString();
        return Auxiliary.FmlParse(fml,"c",coinPerson);
    }
    public double GetTryMakeupDiamondPrice() {
        string fml = GetData<CostData>("3").fml;
        return Auxiliary.FmlParse(fml,"l",Garden.instance.gardenData.level.ToString());
    }
}
