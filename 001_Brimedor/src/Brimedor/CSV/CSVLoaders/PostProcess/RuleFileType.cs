/*
 * Kinds of rule source file: full template, partial template, CSV or source JSON.
 */
namespace Brimedor.CSV.CSVLoaders.PostProcess
{
	public enum RuleFileType
	{
		Template,
		PartialTemplate,
		CSV,
		SourceJson
	}
}
