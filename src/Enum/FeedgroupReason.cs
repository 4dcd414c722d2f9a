/*
 * Holds the reason strings, including None and Other, in one static, settable list.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class FeedgroupReason
    {
        public static List<string> Reasons { get; set; } = new List<string>
        {
            "DeathLoss", "Market", "Correction", "None", "Other"
        };
    }
}
