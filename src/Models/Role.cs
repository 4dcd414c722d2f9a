using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Role
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public string Id { get; set; } //uniqueidentifier
        public string Name { get; set; }
        public string NormalizedName { get; set; }
        public Account Account { get; set; }
        /// <summary>
        /// Claims is not initialized here, so it stays null until a list is assigned.
        /// </summary>
        public List<string> Claims { get; set; }
    }

   
}
