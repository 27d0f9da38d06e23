namespace TrollsModel.Rules
{
	/// <summary>
	/// Used by rules. Only add new modes at the end for simplicity reasons.
	/// </summary>
	public enum GameMode
	{
		/// <summary>
		/// The values are explicit and stored; add new modes only at the end.
		/// </summary>
		Default = 0,
		Preplace = 1,
	}
}
