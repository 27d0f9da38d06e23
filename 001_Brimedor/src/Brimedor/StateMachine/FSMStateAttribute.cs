// ReSharper disable once CheckNamespace
namespace Brimedor.StateMachine
{
  /// <summary>
  /// Has no members and is not derived from Attribute.
  /// </summary>
  public class FSMStateAttribute
  {
  }
}
