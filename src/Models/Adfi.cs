/*
 * Names an Adfi, links it to an account and a livestock, and holds its weekly amount rows.
 * AdfiRows starts null.
 */
using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Adfi
    {
        public Guid AdfiId { get; set; }
        
        public string AdfiName { get; set; }
        public string NormalizedAdfiName { get; set; }
        public Account Account { get; set; }
        public Livestock Livestock { get; set; }
        public List<AdfiRow> AdfiRows { get; set; }
    }
}
