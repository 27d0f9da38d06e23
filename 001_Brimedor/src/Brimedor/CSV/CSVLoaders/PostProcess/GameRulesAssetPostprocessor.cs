using UnityEditor;

namespace Brimedor.CSV.CSVLoaders.PostProcess
{
	/// <summary>
	/// Editor start of the spreadsheet import: hands each imported CSV to the CSV loader, which queues
	/// it, and pumps CSVManager on every editor update, which imports the queue.
	/// </summary>
	[InitializeOnLoad]
	public class GameRulesAssetPostprocessor : AssetPostprocessor
	{
		static GameRulesAssetPostprocessor()
		{
			EditorApplication.update += CSVManager.Instance.Update;
		}

		private static void OnPostprocessAllAssets(string[] importedAssets, string[] deletedAssets, string[] movedAssets, string[] movedFromAssetPaths)
		{
			foreach (string asset in importedAssets)
			{
				if (asset.EndsWith(".csv"))
				{
					GameRulesPostProcessorManager.Instance.GetLoader(RuleFileType.CSV).Load(new UnityEditorPath(asset));
				}
			}
		}
	}
}
