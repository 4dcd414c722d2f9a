/*
 * Budget owned by an account, grouping the feed groups that use it and its per-material amounts
 * through BudgetMaterial rows.
 */
using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class BudgetList
    {
        //	budgetListId	string
        public Guid BudgetListId { get; set; }
        //budgetName	string
        public string BudgetName { get; set; }
        //	createdDttm	date
        public DateTime CreatedDttm { get; set; }
        //	updatedDttm	date
        public DateTime UpdateDttm { get; set; }
        public Account Account { get; set; }
        public List<Feedgroup> Feedgroups { get; set; }

        /// <summary>
        /// Both lists start null until assigned.
        /// </summary>
        public List<BudgetMaterial> BudgetMaterials { get; set; }
    }
}
