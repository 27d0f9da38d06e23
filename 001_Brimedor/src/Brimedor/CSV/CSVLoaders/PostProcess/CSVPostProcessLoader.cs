/*
 * Forwards a changed CSV file's full path to CSVManager's watcher; Unload and Delete still throw
 * from the base.
 */
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace Brimedor.CSV.CSVLoaders.PostProcess
{
    public class CSVPostProcessLoader : BaseCSVPostProcessLoader
    {


        public override void Load(UnityEditorPath path)
        {
            CSVManager.Instance.RaiseWatcherChanged(path.FilePath);
        }
    }
}
