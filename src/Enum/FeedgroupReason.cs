using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class FeedgroupReason
    {
        public static List<string> Units { get; set; } = new List<string>
        {
            "DeathLoss", "Market", "Correction", "None", "Other"
        };
    }
}
