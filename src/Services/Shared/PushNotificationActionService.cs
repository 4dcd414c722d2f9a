/*
 * Raises ActionTriggered for incoming notification actions. Every handler is called even if some
 * throw, and their failures are rethrown together afterwards.
 */
using SymeVex.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SymeVex.Services.Shared
{
    public class PushNotificationActionService : IPushNotificationActionService, INotificationActionService
    {
        /// <summary>
        /// The no-op starting delegate keeps the invocation list from being empty.
        /// </summary>
        public event EventHandler<string> ActionTriggered = delegate { };

        public void TriggerAction(string action)
        {
            var exceptions = new List<Exception>();

            // Actions whose text contains "equipmentId" return at once and reach no handler. A
            // null action throws here.
            if (action.Contains("equipmentId"))
            {
                return;
            }

            foreach (var handler in ActionTriggered?.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(this, action);
                }
                catch (Exception ex)
                {
                    // Failures are collected so the remaining handlers still run. DynamicInvoke
                    // wraps each handler's exception in a TargetInvocationException.
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }
        }
    }
}
