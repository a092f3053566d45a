/*
 * A type-keyed dictionary stands in for the host's service container, and only the
 * PreferencesUpdated event is stored for the event service. UpdatePreferences lets a test raise
 * that event on demand.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System;
    using System.Collections.Generic;
    using Talrotro.OfficeTools.Infrastructure.Common.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Services.Contracts;

    // The host's container and event service, as far as the panes use them.
    public class TestContainer : IContainer, IEventService
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly List<Action<object>> _preferencesUpdated = new List<Action<object>>();

        public TestContainer Register<T>(T service)
        {
            // The key is the type argument rather than the runtime type, and registering the same
            // type again replaces the earlier service.
            this._services[typeof(T)] = service;
            return this;
        }

        // Like the host's container, fails for a service it does not hold.
        public T Resolve<T>()
        {
            // A missing type throws KeyNotFoundException from the dictionary.
            return (T)this._services[typeof(T)];
        }

        public bool TryResolve<T>(out T instance)
        {
            object service;
            var found = this._services.TryGetValue(typeof(T), out service);
            // When the type is absent, instance is set to the default for T.
            instance = found ? (T)service : default(T);
            return found;
        }

        public void Subscribe(string eventName, string source, Action<object> handler)
        {
            // Other event names are ignored, and source is never used.
            if (eventName == "PreferencesUpdated")
            {
                this._preferencesUpdated.Add(handler);
            }
        }

        public void UpdatePreferences()
        {
            // Handlers run in the order they subscribed, each receiving null.
            this._preferencesUpdated.ForEach(handler => handler(null));
        }
    }
}
