namespace Talrotro.OfficeTools.Infrastructure.Services.Contracts
{
    using System;

    // The host's events, such as "PreferencesUpdated".
    public interface IEventService
    {
        /// <summary>
        /// Registers handler to run when the named event is raised by source.
        /// </summary>
        void Subscribe(string eventName, string source, Action<object> handler);
    }
}
