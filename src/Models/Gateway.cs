/*
 * Gateway device at a site: its identity (MAC address, IMEI and several remote access ids), cell
 * plan settings and price, status and check-in times, and its type. It also holds attached
 * sensors, subscription links and cellular usage history, and these lists start null.
 */
using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Gateway
    {
        /// <summary>
        /// GatewayId is a public field, while every other member here is a property.
        /// </summary>
        public Guid GatewayId;
        public string GatewayName { get; set; }

        public string NormalizedGatewayName { get; set; }

        public string MacAddress { get; set; }

        public bool CellPlan { get; set; }

        public string Imei { get; set; }

        public string DeviceId { get; set; }

        public string LinkId { get; set; }

        /// <summary>
        /// CellPlanPrice is a float, as is GatewayType.GatewayPrice.
        /// </summary>
        public float CellPlanPrice { get; set; }

        public string CellServicePlan { get; set; }

        public string CloudService { get; set; }

        public DateTime CreatedDttm { get; set; }

        public DateTime LastUpdatedDttm { get; set; }

        public string Status { get; set; }

        public DateTime LastCheckedInDttm { get; set; }


        public string RemoteItDeviceId { get; set; }

        public string RemoteItSshId { get; set; }

        public string DigiDeviceId { get; set; }

        public Site Site { get; set; }

        public GatewayType GatewayType { get; set; }

        public List<Sensor> Sensors { get; set; }
        public List<SubscriptionGateway> SubscriptionGateways { get; set; }

        public List<GatewayCellularUsage> GateWayCellularUsages { get; set; }
    }
}
