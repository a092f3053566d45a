namespace Talrotro.OfficeTools.Infrastructure.Common.Types
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using IContainer = Talrotro.OfficeTools.Infrastructure.Common.Contracts.IContainer;

    // Base class of the view models: raises property changed events and remembers
    // the synchronization context of the thread that built the object.
    [Serializable]
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        [NonSerialized]
        private SynchronizationContext _synchronizationContext;

        public NotifyPropertyChangedBase()
        {
            this._synchronizationContext = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        public NotifyPropertyChangedBase(IContainer container)
            : this()
        {
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        // Gets the synchronization context of the thread that built this object.
        public SynchronizationContext SynchronizationContext
        {
            get { return this._synchronizationContext; }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
