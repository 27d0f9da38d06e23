/*
 * Saves and loads objects, addressed either by name, group and storage location, or by a typed
 * path.
 */
namespace Brimedor.Storage
{
	public interface IDataSerializer
	{
		object Seralize(object obj, string name, string group, StorageLocation destination);

		TData Deserialise<TData>(string name, string group, StorageLocation source);

		object Seralize(object obj, PathType pathType, string sourcePath);

		TData Deserialise<TData>(PathType pathType, string sourcePath);
	}
}
