/*
 * One cellular data usage record for a gateway. The period and record fields are strings, and
 * Bytes is a double.
 */
using System;

namespace SymeVex.Models
{
    public class GatewayCellularUsage
    {
        public Guid GatewayCellularUsageId { get; set; }
        public string CurPeriodEnd { get; set; }
        public string PeriodsBack { get; set; }
        public string RecordId { get; set; }
        public Double Bytes { get; set; }
    }
}
