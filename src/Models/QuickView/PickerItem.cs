/*
 * Wraps one name, set in the constructor, as an item for a picker.
 */
namespace SymeVex.Models.QuickView
{
    public class PickerItem
    {
        public PickerItem(string name)
        {
            Name = name;
        }
        public string Name { get; set; }
    }
}
