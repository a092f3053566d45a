/*
 * Carries a pane's host application, the synchronization context to post to and the event sink,
 * all fixed at construction.
 */
namespace Talrotro.Util.ServiceAdapters
{
    using System.Threading;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;

    // Joins a pane to the Smart Client; the cookie is the Office application of the pane's window.
    public class SmartClientHostAdapter
    {
        /// <summary>
        /// Program passes a null sink, so EventSink can be null.
        /// </summary>
        public SmartClientHostAdapter(object cookie, SynchronizationContext context, IUserInterfaceHostEventSink sink)
        {
            this.Application = cookie;
            this.SynchronizationContext = context;
            this.EventSink = sink;
            // Any cookie that is not a PowerPoint application, including a Word one or null, is
            // typed as Word.
            this.OfficeApplicationType = cookie is PowerPoint.Application
                ? OfficeApplicationType.PowerPoint
                : OfficeApplicationType.Word;
        }

        public object Application { get; private set; }

        public SynchronizationContext SynchronizationContext { get; private set; }

        public IUserInterfaceHostEventSink EventSink { get; private set; }

        public OfficeApplicationType OfficeApplicationType { get; private set; }
    }
}
