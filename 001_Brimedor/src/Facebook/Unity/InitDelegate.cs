/*
 * Parameterless callback used to signal that Facebook initialization has finished.
 */
namespace Facebook.Unity
{
	public delegate void InitDelegate();
}
