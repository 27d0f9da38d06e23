/// <summary>
/// Gold that an offerwall network awarded.
/// </summary>
public class OfferwallTransaction
{
	public string GoldAwarded;
}
