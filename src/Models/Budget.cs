/*
 * Minimal budget record with an id, a name and created and updated timestamps.
 */
using SymeVex.Models.Vessel;
using System;

namespace SymeVex.Models
{
    public class Budget
    {
        public Guid BudgetId { get; set; }
        public string BudgetName { get; set; }
        public DateTime CreatedDttm { get; set; }
        public DateTime UpdatedDttm { get; set; }
    }


}
