namespace Brimedor.CSV.CSVLoaders
{
    public class CSVJsonRuleLoader : CSVGenericLoader
    {
		public CSVJsonRuleLoader() : base()
		{
			
		}

		protected override CSVLoadEventArgs OnCSVExportLoad(ICSVTable table, string name)
		{
          // Every table reports Failed here, so this loader always stops at the first valid table
          // it sees.
          return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.Failed, name);
		}

		private enum InsertionResult
		{
			Failed,
			Inserted,
			NoEntry
        }
	}
}
