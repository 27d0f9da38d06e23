/// <summary>
/// Anything whose transparency a fading panel can set.
/// </summary>
public interface IAlpha
{
	float Alpha { get; set; }
}
