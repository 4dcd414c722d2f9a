/*
 * Extends the action trigger interface with an ActionTriggered event that carries a string.
 */
using System;

namespace SymeVex.Services.Interfaces
{
    public interface IPushNotificationActionService : INotificationActionService
    {
        event EventHandler<string> ActionTriggered;
    }
}
