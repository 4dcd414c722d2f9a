// Stand-in for the phone: the Android head's ToolbarItemBadgeService (a count drawn over a toolbar icon).
using System.Runtime.CompilerServices;
using SymeVex.Interfaces;
using Xamarin.Forms;

namespace SymeVex.Platform
{
    // Keeps the badge text per toolbar item; the screen shows it next to the item.
    public class ToolbarItemBadgeService : IToolbarItemBadgeService
    {
        private static readonly ConditionalWeakTable<ToolbarItem, string> Badges = new ConditionalWeakTable<ToolbarItem, string>();

        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
        {
            if (item == null) return;
            Badges.AddOrUpdate(item, value ?? "");
        }

        public static string GetBadge(ToolbarItem item)
        {
            return item != null && Badges.TryGetValue(item, out string value) ? value : null;
        }
    }
}
