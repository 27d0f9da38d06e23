/*
 * Says whether a path is a file path or an asset path.
 */
namespace Brimedor.Storage
{
	public enum PathType
	{
		Filepath,
		Assetpath
	}
}
