/*
 * One display slot on a card: the field it shows, its title, unit and displayed text.
 */
namespace SymeVex.Models.QuickView
{
    public class Area
    {
        public string AreaName { get; set; }
        public string Field { get; set; }
        public string Title { get; set; }
        public string Unit { get; set; }
        public string DisplayValue { get; set; }
    }
}
