/// <summary>
/// Empty ScriptedLevel subclass; only the two inherited serialized fields apply.
/// </summary>
public class ScriptedLevelTutorialShaman : ScriptedLevel
{
}
