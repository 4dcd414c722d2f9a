/*
 * Device registration record for JSON. The JsonProperty attributes make Newtonsoft.Json read and
 * write camelCase names such as installationId.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class DeviceInstallation
    {
        [JsonProperty(PropertyName = "installationId")]
        public string InstallationId { get; set; }

        [JsonProperty(PropertyName = "platform")]
        public string Platform { get; set; }

        [JsonProperty(PropertyName = "pushChannel")]
        public string PushChannel { get; set; }

        /// <summary>
        /// Tags starts as an empty list, so callers can add tags without a null check.
        /// </summary>
        [JsonProperty(PropertyName = "tags")]
        public List<string> Tags { get; set; } = new List<string>();
    }
}
