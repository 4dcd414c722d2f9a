/*
 * Pairs a field path such as "lastReading.mass" with its display title.
 */
namespace SymeVex.Models.QuickView
{
    public class QuickViewFieldAndTitle
    {
        public string Field { get; set; }
        public string Title { get; set; }
    }
}
