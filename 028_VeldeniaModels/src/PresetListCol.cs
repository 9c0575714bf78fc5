/*
 * Holds one preset list column's field name, width, order, show flag and format, keyed by decimal
 * identifiers including PresetListID.
 */
namespace Veldenia.Models
{
	public class PresetListCol
	{
		public decimal PresetListColID { get; set; }
		public string plcFieldName { get; set; }
		public double plcFieldWidth { get; set; }
		public int plcFieldOrder { get; set; }
		public byte plcShowField { get; set; }
		public string plcFieldFormat { get; set; }
		public string plcRefDBFieldName { get; set; }
		public decimal PresetListID { get; set; }
	}
}
