using System;

namespace SymeVex.Models
{
    /// <summary>
    /// Type and Description are unrestricted strings; this class checks no values.
    /// </summary>
    public class SiteType
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid SiteTypeId { get; set; } //uniqueidentifier
        public string Type { get; set; }
        public string Description { get; set; }

    }
}
