/*
 * Request data holding a Digi device id and sensor name together with a RemoteIt id and a sensor
 * name.
 */
using System;

namespace SymeVex.Models
{
    public class NewReadingRequest
    {
        public String DigiDeviceId { get; set; }

        public String DigiSensorName { get; set; }

        public String RemoteItId { get; set; }

        public String SensorName { get; set; }
    }
}
