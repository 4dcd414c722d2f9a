/*
 * Formats DateTime values on a Telerik chart axis as a two-digit day and an abbreviated month,
 * such as "05 Mar".
 */
using System;
using Telerik.XamarinForms.Chart;

namespace SymeVex.Converters.QuickView
{
    public class ChartDateLabelFormatter : LabelFormatterBase<DateTime>
    {
        public override string FormatTypedValue(DateTime value)
        {
            return value.ToString("dd MMM");
        }
    }
}
