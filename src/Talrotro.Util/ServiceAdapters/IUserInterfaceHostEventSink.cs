/*
 * These are the lifecycle and window callbacks a pane receives from its host, each with string
 * arguments. Program calls only OnInitialize, before showing the pane, and OnFinalize, after its
 * window closes.
 */
namespace Talrotro.Util.ServiceAdapters
{
    using System.Collections.Generic;

    // The events the Smart Client sends to a pane.
    public interface IUserInterfaceHostEventSink
    {
        void OnInitialize(IDictionary<string, string> args);

        bool OnApplicationCloseRequested(object requestCorrelator, IDictionary<string, string> args);

        void OnRemoteCloseRequested(object requestCorrelator, IDictionary<string, string> args);

        void OnActivateRequested(object requestCorrelator, IDictionary<string, string> args);

        void OnDeactivateRequested(IDictionary<string, string> args);

        void OnDisplayHelp(IDictionary<string, string> args);

        void OnFinalize(IDictionary<string, string> args);
    }
}
