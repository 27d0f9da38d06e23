/*
 * Formats that stored data can take: JSON or Proto.
 */
namespace Brimedor.Storage
{
	public enum StorageFormat
	{
		Json,
		Proto
	}
}
