/*
 * Declares async device registration with tags, deregistration, and refreshing an existing
 * registration.
 */
using System.Threading.Tasks;

namespace SymeVex.Services.Interfaces
{
    public interface INotificationRegistrationService
    {
        Task DeregisterDeviceAsync();
        Task RegisterDeviceAsync(params string[] tags);
        Task RefreshRegistrationAsync();
    }
}
