/// <summary>
/// Request type with no members, so an instance carries no fields.
/// </summary>
public class ServerEmptyRequest
{
    
}
