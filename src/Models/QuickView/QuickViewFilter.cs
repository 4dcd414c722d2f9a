/*
 * Holds the filter and sort choices for a list. The constructor sets readable "All …" labels and
 * "Ascending" as the defaults, and leaves AccountId null.
 */
namespace SymeVex.Models.QuickView
{
    public class QuickViewFilter
    {
        public string AccountId { get; set; }
        public string SiteId { get; set; }
        public string MaterialId { get; set; }
        public string Status { get; set; }
        public string SortType { get; set; }

        public QuickViewFilter()
        {

            SiteId = "All Sites/Farms";
            MaterialId = "All Materials/Rations";
            Status = "All Status";
            SortType = "Ascending";
        }
    }
}
