/*
 * One chart point: a named value with its category and the time it was sent.
 */
using System;
namespace SymeVex.Models.QuickView
{
    public class ChartData
    {
        public string CategoryType { get; set; }
        public DateTime SentDttm { get; set; }
        public double Value { get; set; }
        public string Name { get; set; }
    }
}
