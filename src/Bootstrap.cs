/*
 * Registers the notification service factories with NotificationServiceContainer at startup. The
 * caller supplies the device installation factory, while the action and registration services use
 * fixed implementations.
 */
using System;
using SymeVex.Services.Interfaces;
using SymeVex.Services.Shared;

namespace SymeVex
{
    public class Bootstrap
    {
        public static void Begin(Func<IDeviceInstallationService> deviceInstallationService)
        {
            // The caller's delegate is passed through unchanged.
            NotificationServiceContainer.Register(deviceInstallationService);
            NotificationServiceContainer.Register<IPushNotificationActionService>(() => { return new PushNotificationActionService(); });
            NotificationServiceContainer.Register<INotificationRegistrationService>(() => { return new NotificationRegistrationService(); });
        }
    }
}
