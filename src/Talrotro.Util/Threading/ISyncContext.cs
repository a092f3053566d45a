namespace Talrotro.Util.Threading
{
    // A synchronization context the host may register for a pane.
    public interface ISyncContext
    {
        void Run(bool wait);
    }
}
