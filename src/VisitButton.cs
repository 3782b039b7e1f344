/*
 * Button showing the coin cost of a visit from VisitConfigManager. It refreshes the price text
 * when created, on every Show and whenever the session's garden level changes, and drops that
 * subscription when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisitButton : PopUpPanel
{
    public RectTransform priceLayout;
    public Image priceIcon;
    public Text priceTxt;

    public Button button;

    private void Awake()
    {
        Session.GardenLevelChanged.AddListener(GardenLevelChanged);
        GardenLevelChanged();
    }

    private void OnDestroy()
    {
        // Removing the listener stops the session event from calling into a destroyed button.
        Session.GardenLevelChanged.RemoveListener(GardenLevelChanged);
    }

    private void GardenLevelChanged()
    {
        double cost = ValsaNor.ConfigHelper.GetManager<VisitConfigManager>().GetVisitCost();
        Price price = new Price(Price.PriceType.Coin, cost);
        // Format "0" drops the decimals with rounding, e.g. 12.6 is shown as "13".
        this.priceTxt.text = price.value.ToString("0");
    }

    public void Show(Color color)
    {
        // Calls the override below, which refreshes the text before the color and full price
        // display are applied.
        Show();
        this.priceTxt.color = color;

        double cost = ValsaNor.ConfigHelper.GetManager<VisitConfigManager>().GetVisitCost();
        Price price = new Price(Price.PriceType.Coin, cost);
        PriceUtil.Display(price, this.priceTxt, this.priceIcon, this.priceLayout);
    }

    public override void Show()
    {
        base.Show();
        GardenLevelChanged();
    }

    public static VisitButton Create(Transform parent)
    {
        return ResourceManager.Instantiate<VisitButton>("Prefab/UI/Public", "VisitButton", parent);
    }

    public void Visit()
    {
    }
}
