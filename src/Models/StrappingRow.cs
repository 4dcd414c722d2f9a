/*
 * Holds one input-to-output pair of a strapping chart, with a link back to its chart.
 */
namespace SymeVex.Models
{
    public class StrappingRow
    {
        public string StrappingRowId { get; set; }
        public double Input { get; set; }
        public double Output { get; set; }

        public StrappingChart StrappingChart { get; set; }
    }
}
