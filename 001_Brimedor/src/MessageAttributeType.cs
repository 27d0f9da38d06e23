/// <summary>
/// Message severity levels: none, info, warning or error.
/// </summary>
public enum MessageAttributeType
{
	None,
	Info,
	Warning,
	Error
}
