/*
 * A static, type-keyed registry that stores factories and creates each service once, on its first
 * resolve.
 */
using System;
using System.Collections.Generic;

namespace SymeVex.Services.Shared
{
    public static class NotificationServiceContainer
    {
        static readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(Func<T> function)
        {
            // Registering the same type again replaces the earlier entry. The factory does not run
            // until the first Resolve.
            services[typeof(T)] = new Lazy<object>(() => function.Invoke());
        }

        public static T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        static object Resolve(Type type)
        {
            if (services.TryGetValue(type, out var service))
            {
                // Lazy runs the factory once and returns the same instance on every later call.
                return service.Value;
            }

            throw new KeyNotFoundException($"Service not found for type '{type}'");
        }
    }
}
