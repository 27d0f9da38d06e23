/// <summary>
/// One currency's server totals: Gained is Purchased plus Gathered, Amount is Gained minus Spent
/// cast to int, e.g. 100 + 50 − 30 = 120.
/// </summary>
public class ServerCurrency
{
    public TrollsModel.Rules.Currency _id;
    public long Spent;
    public long Purchased;
    public long Gathered;

    public long Gained
    {
        get { return Purchased + Gathered; }
    }

    public int Amount
    {
        get { return (int)(Gained - Spent); }
    }

    public override string ToString()
    {
        return _id + "=" + Amount;
    }
}
