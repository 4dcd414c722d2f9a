// Stand-in for the phone: the Android head's DeviceInstallationService (Firebase Cloud Messaging registration).
using System;
using System.Collections.Generic;
using SymeVex.Models;
using SymeVex.Services.Interfaces;

namespace SymeVex.Platform
{
    // A device id and a push channel (the FCM token) made once per run; platform "fcm".
    public class DeviceInstallationService : IDeviceInstallationService
    {
        private static readonly string DeviceId = "android-" + Guid.NewGuid().ToString("N").Substring(0, 16);
        private static readonly string PushChannel = "fcm-" + Guid.NewGuid().ToString("N");

        public string Token { get; set; } = PushChannel;

        public bool NotificationsSupported => true;

        public string GetDeviceId() => DeviceId;

        public DeviceInstallation GetDeviceInstallation(params string[] tags)
        {
            if (string.IsNullOrWhiteSpace(Token))
                throw new Exception("Unable to resolve token for FCM");
            return new DeviceInstallation
            {
                InstallationId = GetDeviceId(),
                Platform = "fcm",
                PushChannel = Token,
                Tags = new List<string>(tags ?? new string[0])
            };
        }
    }
}
