/*
 * Builds the list of field and title pairs offered for card areas, sorted by title. Each Field is
 * a dotted path such as "lastReading.mass". Several fields appear twice under two titles, for
 * example "vesselName" as both "Feed Bin" and "Vessel", and "site.siteName" as both "Farm" and
 * "Site". Each title, however, appears only once.
 */
using System.Collections.Generic;

namespace SymeVex.Models.QuickView
{
    public class DefaultQuickViewFieldAndTitle
    {
        /// <summary>
        /// The list is an instance field, so every new object gets its own copy in declaration
        /// order, and the constructor then sorts it in place. Marking it readonly fixes only the
        /// reference; the list's contents can still be changed.
        /// </summary>
        public readonly List<QuickViewFieldAndTitle> DefaultTitleAndFields =
            new List<QuickViewFieldAndTitle>
            {
                new QuickViewFieldAndTitle { Field = "vesselName", Title = "Feed Bin" },
                new QuickViewFieldAndTitle { Field = "vesselName", Title = "Vessel" },
                new QuickViewFieldAndTitle { Field = "lastReading.mass", Title = "Mass" },
                new QuickViewFieldAndTitle { Field = "lastReading.aeratedMass", Title = "Aerated Mass" },
                new QuickViewFieldAndTitle { Field = "headspaceMass", Title = "Headspace(M)" },
                new QuickViewFieldAndTitle { Field = "lastReading.volume", Title = "Volume" },
                new QuickViewFieldAndTitle { Field = "headspaceVolume", Title = "Headspace(V)" },
                new QuickViewFieldAndTitle { Field = "materialHeight", Title = "Ration Height" },
                new QuickViewFieldAndTitle { Field = "headspaceDistance", Title = "Headspace(D)" },
                new QuickViewFieldAndTitle { Field = "consumptionRate", Title = "ADFI" },
                new QuickViewFieldAndTitle { Field = "material.materialName", Title = "Ration" },
                new QuickViewFieldAndTitle {Field="feedgroupName", Title = "Feedgroup"},
                new QuickViewFieldAndTitle { Field = "barn.barnName", Title = "Barn" },
                new QuickViewFieldAndTitle { Field = "group.groupName", Title = "Group" },
                new QuickViewFieldAndTitle { Field = "site.siteName", Title = "Farm" },
                new QuickViewFieldAndTitle { Field = "site.siteGroupName", Title = "Farm Group" },
                new QuickViewFieldAndTitle { Field = "site.siteOwner.fullName", Title = "Farm Owner" },
                new QuickViewFieldAndTitle { Field = "vesselOwner.fullName", Title = "Feed Bin Owner" },
                new QuickViewFieldAndTitle { Field = "lastReading.sentDttm", Title = "Last Reading" },
                new QuickViewFieldAndTitle { Field = "isPrimary", Title = "Primary" },
                new QuickViewFieldAndTitle { Field = "lastPrimaryDttm", Title = "Primary Time" },
                new QuickViewFieldAndTitle { Field = "isRunning", Title = "Running" },
                new QuickViewFieldAndTitle { Field = "lastRunningDttm", Title = "Running Time" },
                new QuickViewFieldAndTitle { Field = "critical", Title = "Critical" },
                new QuickViewFieldAndTitle { Field = "emptyDttm", Title = "Empty Date" },
                new QuickViewFieldAndTitle { Field = "headcount", Title = "Headcount" },
                new QuickViewFieldAndTitle { Field = "truckSpace", Title = "Truckspace" },
                new QuickViewFieldAndTitle { Field = "trucksToEmpty", Title = "Trucks To Empty" },
                new QuickViewFieldAndTitle { Field = "materialHeight", Title = "Material Height" },
                new QuickViewFieldAndTitle { Field = "material.materialName", Title = "Material" },
                new QuickViewFieldAndTitle { Field = "site.siteName", Title = "Site" },
                new QuickViewFieldAndTitle { Field = "site.siteGroupName", Title = "Site Group" },
                new QuickViewFieldAndTitle { Field = "site.siteOwner.fullName", Title = "Site Owner" },
                new QuickViewFieldAndTitle { Field = "lastReading.voltage", Title = "Voltage" },
                new QuickViewFieldAndTitle { Field = "tempProbe", Title = "Temperature" }
            };

        public DefaultQuickViewFieldAndTitle()
        {
            // The ordinal comparison is case-sensitive and ignores culture, so it sorts by
            // character code. For example, "ADFI" sorts before "Aerated Mass" because 'D' comes
            // before 'e'. "Feed Bin" sorts before both "Feed Bin Owner" and "Feedgroup", because a
            // shorter prefix sorts first and a space comes before 'g'. Since no two titles are
            // equal, the sort being unstable does not affect the result.
            DefaultTitleAndFields.Sort((a, b) => string.Compare(a.Title, b.Title, System.StringComparison.Ordinal));
        }
    }
}
