namespace TrollsModel
{
	/// <summary>
	/// The order defines the values: Live is 0 and is also the default.
	/// </summary>
	public enum DeploymentType
	{
		/// <summary>
		/// Live deployment that the app store branch connects to
		/// </summary>
		Live,
		/// <summary>
		/// Development deployment that the dev branch connects to
		/// </summary>
		Dev,
		/// <summary>
		/// Local database with development server
		/// </summary>
		Local
	}
}
