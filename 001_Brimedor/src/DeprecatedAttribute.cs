/// <summary>
/// Message attribute shown as a warning, created with Enabled set to false.
/// </summary>
public class DeprecatedAttribute : MessageAttribute
{
    public DeprecatedAttribute(string tooltip)
        : base(tooltip, MessageAttributeType.Warning, false)
    {
    }
}
