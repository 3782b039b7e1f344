/// <summary>
/// Pairs a price type with an amount; None builds a new zero price on each access, and None, NONE
/// and Free are all value 0.
/// </summary>
public class Price
{
    public PriceType priceType;
    public double value;

    public Price(PriceType priceType, double value)
    {
        this.priceType = priceType;
        this.value = value;
    }

    public static Price None
    {
        get
        {
            return new Price(PriceType.None, 0);
        }
    }

    public enum PriceType
    {
        None = 0,
        NONE = None, Free = None,
        Coin = 1,
        Diamond = 2,
        Cash = 3,
        Other = 4,
        Advertisement = 5
    }
}
