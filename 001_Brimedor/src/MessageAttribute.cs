/*
 * Inspector attribute holding a tooltip message, a message type and an Enabled flag that defaults
 * to true.
 */
using UnityEngine;

public class MessageAttribute : PropertyAttribute
{
    public MessageAttribute(string tooltip, MessageAttributeType type, bool enabled = true)
    {
        Enabled = enabled;
        Tooltip = tooltip;
        Type = type;
    }

    public bool Enabled { get; set; }
    public string Tooltip { get; set; }
    public MessageAttributeType Type { get; set; }
}
