/// <summary>
/// Plain record of one drawn prize; type selects which field applies.
/// </summary>
public class LotteryData 
{
	public enum Type
	{
		Price,
		Dress,
		Flower,
	}

	public Type type;
	public Price price;
	public string dressId;
	public string flowerId;
}
