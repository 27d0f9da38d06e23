/*
 * Global-namespace serializable storage locations: local, cloud or database.
 */
using System;

[Serializable]
public enum StorageLocation
{
	Local,
	Cloud,
	Database
}
