using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Site
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public string SiteId { get; set; } //uniqueidentifier
        public string SiteName { get; set; }
        public string NormalizedSiteName { get; set; }
        public DateTime CreatedDttm { get; set; }

        public string SiteGroupId { get; set; }
        /// <summary>
        /// GatewayCount and SensorCount are stored values; nothing here keeps GatewayCount equal to
        /// Gateways.Count.
        /// </summary>
        public int GatewayCount { get; set; }
        public int SensorCount { get; set; }
        /// <summary>
        /// Null until assigned, since no list is created here.
        /// </summary>
        public List<Gateway> Gateways { get; set; }

        public Account Account { get; set; }

        public Address Address { get; set; }
        public SiteType SiteType { get; set; }

        public User SiteOwner { get; set; }
    }
}
