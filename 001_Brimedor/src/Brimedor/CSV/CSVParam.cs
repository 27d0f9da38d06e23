/*
 * Splits a parameter name from a JParam into an optional file prefix, a base name and a kind:
 * array, indexed, bitmask or single. The raw name stays in Value, and the kind decides whether the
 * indexer suffix is cut from Name.
 */
using System;
namespace Brimedor.CSV
{
	#region Class - CSVParam
	public class CSVParam
	{
		public string Name { get; private set; }
		public string Value { get; private set; }
		public string File { get; private set; }
		public ParamType Type { get; private set; }
		public int Indexer { get; private set; }

		public System.Type BitmaskType { get; private set; }

		//Used internally
		protected int _indexOfIndexer;

		public enum ParamType
		{
			Single,
			Indexed,
			Bitmask,
			Array
		}

		public CSVParam(Newtonsoft.Json.JParam jParam)
		{
			Value = jParam.Name;
			this.Name = jParam.Name;
			this.File = string.Empty;

			_indexOfIndexer = -1;

			// A colon after the first character separates the file. Example: "Units:Health[2]"
			// gives File "Units" and Name "Health[2]"; a leading colon or no colon leaves Name
			// whole.
			int fileSeperatorIndex = jParam.Name.IndexOf(":") + 1;
			if (fileSeperatorIndex > 1)
			{
				this.File = this.Name.Substring(0, fileSeperatorIndex - 1);
				this.Name = this.Name.Substring(fileSeperatorIndex);
			}

			// Indexer position is found in Name, which has lost any file prefix, so the Substring
			// calls below apply to it directly.
			this.Indexer = CSVUtilities.GetIndexer(this.Name, ref _indexOfIndexer, false);

			// The checks are ordered: "[]" anywhere in the raw name wins, then an indexer without
			// an internal type, then any internal type.
			if (this.Value.Contains("[]"))
			{
				this.Type = ParamType.Array;
				this.Name = this.Name.Substring(0, this._indexOfIndexer);
			}
			else if (_indexOfIndexer != -1
				&& !jParam.ContainsInternalType())
			{
				this.Type = ParamType.Indexed;
				this.Name = this.Name.Substring(0, this._indexOfIndexer);
			}
			else if (jParam.InternalType != null)
			{
				this.Type = ParamType.Bitmask;
				this.BitmaskType = jParam.InternalType;
				this.Name = this.Name.Substring(0, this._indexOfIndexer);
			}
			else
			{
				this.Type = ParamType.Single;
			}
		}
	}
	#endregion
}
