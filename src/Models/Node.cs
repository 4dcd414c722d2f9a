/*
 * Sensor node with its names, a list of readings, a separate list of Celsius readings and the last
 * reading. The lists start null.
 */
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Node
    {
        public string NodeId{get;set;}

        public string NodeName { get; set; }

        public string ShortNodeName{get;set;}

        public string NormalizedNodeName{get;set;}

        public List<Reading> Readings { get; set; }

        public List<Reading> ReadingsInCelsius { get; set; }

        public Reading LastReading { get; set; }
    }
}
