/// <summary>
/// Reports whether a MonoBehaviour is acting as the singleton object.
/// </summary>
internal interface ISingletonMonoBehaviour
{
	bool isSingletonObject { get; }
}
