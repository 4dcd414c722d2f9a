/*
 * Declares a settable token, a notification support flag, the device id, and building a device
 * installation from given tags.
 */
using SymeVex.Models;

namespace SymeVex.Services.Interfaces
{
    public interface IDeviceInstallationService
    {
        string Token { get; set; }

        bool NotificationsSupported { get; }

        string GetDeviceId();

        DeviceInstallation GetDeviceInstallation(params string[] tags);
    }
}
