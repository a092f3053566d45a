/*
 * Hosts the document library in the shared LibraryView layout. A container supplies an optional
 * sync context and the document library view model, and only the list area is shown. Dispose only
 * marks the view disposed once and suppresses finalization; the finalizer calls the same method.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Views
{
    using System;
    using System.Windows;
    using Infrastructure.Common.Contracts;
    using Util.Threading;
    using ViewModels;

    public class DocumentLibraryView : LibraryView, IDisposable
    {
        #region Fields

        private readonly IContainer _container;
        /// <summary>
        /// Starts at 0; Set succeeds once, so only the first Dispose gets past the check.
        /// </summary>
        private BinaryAtomicVariable _disposedFlag = new BinaryAtomicVariable(0);

        #endregion Fields

        #region Constructors

        public DocumentLibraryView(IContainer container)
        {
            _container = container;

            // The sync context is optional; Run(false) is called only when the container resolves
            // one.
            if (_container.TryResolve(out ISyncContext context))
            {
                this.SyncContext = context;
                this.SyncContext.Run(false);
            }

            this.IsShuttingDown = false;

            this.DataContext = _container.Resolve<IDocumentLibraryViewModel>();

            // Hides the combo boxes, insert-from-text and expander, and shows the list, the
            // reverse of the shape and slide views.
            this.comboBox.Visibility = Visibility.Collapsed;
            this.treeComboBox.Visibility = Visibility.Collapsed;
            this.insertFromText.Visibility = Visibility.Collapsed;
            this.expanderBorder.Visibility = Visibility.Collapsed;
            this.listBorder.Visibility = Visibility.Visible;
        }

        #endregion Constructors

        #region Destructors

        ~DocumentLibraryView()
        {
            // Because of the flag, a finalizer run after an explicit Dispose returns at once.
            this.Dispose();
        }

        #endregion Destructors

        #region Properties
        public ISyncContext SyncContext { get; private set; }
        public bool IsShuttingDown { get; set; }
        #endregion Properties

        #region Methods
        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            // If disposed flag is set, that means someone is calling Dispose
            // multiple times.
            if (this._disposedFlag.Set())
            {
                return;
            }

           GC.SuppressFinalize(this);
        }
        #endregion Methods
    }
}
