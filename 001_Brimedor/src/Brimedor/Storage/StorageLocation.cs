/*
 * Serializable storage locations for Brimedor storage data: Resource or PlayerPref.
 */
using System;

namespace Brimedor.Storage
{
	[Serializable]
	public enum StorageLocation
	{
		Resource,
		PlayerPref
	}
}
