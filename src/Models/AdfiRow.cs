/*
 * One amount for one week of its parent Adfi. Week is a double.
 */
using System;

namespace SymeVex.Models
{
    public class AdfiRow
    {
        public Guid AdfiRowId { get; set; }

        public double Amount { get; set; }
        public double Week { get; set; }

        public Adfi Adfi { get; set; }
    }
}
