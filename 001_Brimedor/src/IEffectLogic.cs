/// <summary>
/// Exposes one method, Step, which takes no input and returns nothing.
/// </summary>
public interface IEffectLogic
{
	void Step();
}
