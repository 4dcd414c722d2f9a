// Stand-in for Xamarin.Forms: DependencyService, MessagingCenter, Device.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum DependencyFetchTarget { GlobalInstance }

    public static class DependencyService
    {
        static readonly object gate = new object();
        static readonly Dictionary<Type, Type> registrations = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => Register(typeof(T), typeof(T));

        public static void Register<T, TImpl>() where T : class where TImpl : class, T => Register(typeof(T), typeof(TImpl));

        static void Register(Type service, Type impl)
        {
            lock (gate)
            {
                registrations[service] = impl;
                instances.Remove(service);
            }
        }

        /// <summary>
        /// fetchTarget is ignored and always yields the shared instance; Xamarin.Forms also has
        /// DependencyFetchTarget.NewInstance, which creates a fresh object on each call.
        /// </summary>
        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            Type impl;
            lock (gate)
            {
                // Only types passed to Register are found here; Xamarin.Forms' DependencyService
                // also scans assemblies for [assembly: Dependency] attributes before giving null.
                if (!registrations.TryGetValue(typeof(T), out impl)) return null;
                if (impl.IsInterface || impl.IsAbstract || impl.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) == null)
                    return null;
                if (instances.TryGetValue(typeof(T), out var existing)) return (T)existing;
                // Created inside the lock so that two threads get the same singleton; nested Gets re-enter.
                var created = (T)Activator.CreateInstance(impl, true);
                if (instances.TryGetValue(typeof(T), out existing)) return (T)existing;
                instances[typeof(T)] = created;
                return created;
            }
        }
    }

    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public string Message;
            public Type SenderType;
            public Type ArgsType;
            public Action<object, object> Callback;
        }

        static readonly object gate = new object();
        static readonly List<Subscription> subscriptions = new List<Subscription>();

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver(sender, message, typeof(TSender), null, null);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver(sender, message, typeof(TSender), typeof(TArgs), args);

        /// <summary>
        /// There is no source filter here; Xamarin.Forms' Subscribe takes an optional source and
        /// then delivers only the messages sent by that object.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, (s, a) => callback((TSender)s));

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), (s, a) => callback((TSender)s, (TArgs)a));

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
            => Remove(subscriber, message, typeof(TSender), null);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
            => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

        static void Add(object subscriber, string message, Type senderType, Type argsType, Action<object, object> callback)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            lock (gate)
                subscriptions.Add(new Subscription
                {
                    Subscriber = new WeakReference(subscriber), Message = message, SenderType = senderType,
                    ArgsType = argsType, Callback = callback
                });
        }

        static void Remove(object subscriber, string message, Type senderType, Type argsType)
        {
            lock (gate)
                subscriptions.RemoveAll(s => s.Message == message && s.SenderType == senderType && s.ArgsType == argsType
                    && (!s.Subscriber.IsAlive || ReferenceEquals(s.Subscriber.Target, subscriber)));
        }

        static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            List<Subscription> matching;
            lock (gate)
            {
                subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
                matching = subscriptions.FindAll(s => s.Message == message && s.SenderType == senderType && s.ArgsType == argsType);
            }
            foreach (var s in matching)
            {
                bool stillSubscribed;
                lock (gate) stillSubscribed = subscriptions.Contains(s);
                if (stillSubscribed && s.Subscriber.IsAlive) s.Callback(sender, args);
            }
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        public static string RuntimePlatform => StandInPlatform.RuntimePlatform;

        // Android's sizes in sp.
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            // targetElementType and the running platform are ignored; Xamarin.Forms asks the
            // platform's services, so its sizes differ by platform and element.
            switch (size)
            {
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }
    }
}
