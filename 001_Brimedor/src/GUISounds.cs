/*
 * Serializable bundle of GUI sound names for clicks, windows, fights, selection, gem spending and
 * purchase, placement and selling, so it can be embedded and edited as a field of another
 * serialized object. Each name is a string marked with the Audio attribute and exposed through a
 * read-write property.
 */
using System;
using UnityEngine;

[Serializable]
public class GUISounds
{
    [SerializeField]
    [Audio]
    private string click;
    [SerializeField]
    [Audio]
    private string openWindow;
    [SerializeField]
    [Audio]
    private string closeWindow;
    [SerializeField]
    [Audio]
    private string fight;
    [SerializeField]
    [Audio]
    private string select;
    /// <summary>
    /// The field is spelled spendgems while the property is SpendGems; renaming the field would
    /// drop values already serialized under that name unless it is mapped with
    /// FormerlySerializedAs.
    /// </summary>
    [SerializeField]
    [Audio]
    private string spendgems;
    [SerializeField]
    [Audio]
    private string purchaseGems;
    [SerializeField]
    [Audio]
    private string placement;
    [SerializeField]
    [Audio]
    private string placementFailed;
    [SerializeField]
    [Audio]
    private string sellTroll;

    public string Click { get { return click; } set { click = value; } }
    public string OpenWindow { get { return openWindow; } set { openWindow = value; } }
    public string CloseWindow { get { return closeWindow; } set { closeWindow = value; } }
    public string Fight { get { return fight; } set { fight = value; } }
    public string Select { get { return select; } set { select = value; } }
    public string SpendGems { get { return spendgems; } set { spendgems = value; } }
    public string PurchaseGems { get { return purchaseGems; } set { purchaseGems = value; } }
    public string Placement { get { return placement; } set { placement = value; } }
    public string PlacementFailed { get { return placementFailed; } set { placementFailed = value; } }
    public string SellTroll { get { return sellTroll; } set { sellTroll = value; } }
}
