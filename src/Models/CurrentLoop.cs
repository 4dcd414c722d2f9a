/*
 * Current-loop output settings: output values at the Four and Twenty ends, and a DistanceOutput
 * flag next to a second pair of distance values.
 */
using System;

namespace SymeVex.Models
{
    public class CurrentLoop
    {
        public Guid CurrentLoopId { get; set; }
        public string OutputUnit { get; set; }
        public double FourOutputValue { get; set; }
        public double TwentyOutputValue { get; set; }
        public bool DistanceOutput { get; set; }
        public double FourDistanceOutputValue { get; set; }
        public double TwentyDistanceOutputValue { get; set; }
    }
}
