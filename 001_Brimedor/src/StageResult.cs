/*
 * Tallies of outcomes for a stage: a count for each star level and counts of victories, defeats
 * and surrenders, with totals derived from them and left out of JSON. ToString shows the win rate,
 * the loss rate and the star total as percentages of Total, with surrenders counted as losses.
 * ToCSV writes one comma-separated row and uses zeros when the result is null.
 */
using System.Text;
using UnityEngine;

public class StageResult
{
    // stars
    public int Stars1
    {
        get;
        set;
    }

    public int Stars2
    {
        get;
        set;
    }

    public int Stars3
    {
        get;
        set;
    }

    [Newtonsoft.Json.JsonIgnore]
    public int TotalStars
    {
        get
        {
            return Stars1 + Stars2 + Stars3;
        }
    }

    // result
    public int Victory
    {
        get;
        set;
    }

    public int Defeat
    {
        get;
        set;
    }

    public int Surrender
    {
        get;
        set;
    }

    [Newtonsoft.Json.JsonIgnore]
    public int Total
    {
        get
        {
            return Victory + Defeat + Surrender;
        }
    }

    public override string ToString()
    {
        // Example: with Victory 3, Defeat 1, Surrender 0 and stars 2+1+0, Total is 4 and the rates
        // are 75%, 25% and 75%. With Total 0 the float division yields NaN.
        return Percentage(Victory, Total) + " / " + Percentage(Defeat + Surrender, Total) + " / " + Percentage(TotalStars, Total) +
          " (Total: " + Total + ", Victory: " + Victory + ", Defeat: " + Defeat + ", Surrender: " + Surrender + ")";
    }

    public static string ToCSV(int index, StageResult result)
    {
        StringBuilder sb = new StringBuilder();
        // The column order is index, Stars1, Stars2, Stars3, Victory, Defeat, Surrender.
        sb.Append(index);
        sb.Append(',');
        sb.Append(result != null ? result.Stars1 : 0);
        sb.Append(',');
        sb.Append(result != null ? result.Stars2 : 0);
        sb.Append(',');
        sb.Append(result != null ? result.Stars3 : 0);
        sb.Append(',');
        sb.Append(result != null ? result.Victory : 0);
        sb.Append(',');
        sb.Append(result != null ? result.Defeat : 0);
        sb.Append(',');
        sb.Append(result != null ? result.Surrender : 0);
        return sb.ToString();
    }

    private static string Percentage(int count, float total)
    {
        // Because total is a float the division is floating-point, so 1 of 4 gives 0.25 rather
        // than 0; P2 shows two decimals in the current culture.
        return string.Format("{0:P2}", count / total);
    }
}
