/// <summary>
/// Purchase record whose shop item name is fixed at construction; the other ids are set later, and
/// ToString shows only the item name and product id.
/// </summary>
public class Transaction
{
    public Transaction(string shopItemName)
    {
        ShopItemName = shopItemName;
    }

    public string ShopName { get; set; }
    public string ShopItemName { get; private set; }
	public string ProductIdentifier { get; set; }
    public string Identifier { get; set; }

    public override string ToString()
    {
		return "{ShopItemName="+ShopItemName+" ProductId="+ProductIdentifier+"}";
    }
}
