using UnityEngine;

/// <summary>
/// Holds the Constants asset, loaded from Resources on first use.
/// </summary>
public class ConstantsService : Singleton<ConstantsService>
{
	private Constants constants;

	public Constants Constants
	{
		get
		{
			if (constants == null)
				constants = Resources.Load<Constants>("Constants");
			return constants;
		}
	}
}
