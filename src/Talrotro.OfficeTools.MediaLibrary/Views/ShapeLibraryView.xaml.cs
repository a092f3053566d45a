/*
 * Shape library view created by a smart client host through CreateRootElement with a host cookie.
 * The private constructor wraps the cookie in a SmartClientHostAdapter and picks a PowerPoint or
 * Word component from the host's application type. It then builds a ShapeLibraryViewModel over
 * that component. The host drives the view through the event sink methods: initialize records
 * usage, activate and deactivate toggle enablement and visibility, and finalize disposes.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Views
{
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Office.Types;
    using Talrotro.Util.ServiceAdapters;
    using Talrotro.Util.Threading;
    using ApiV3DataAdaptor.Metering;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using ViewModels;
    /// <summary>
    /// Interaction logic for ShapeLibraryView.xaml
    /// </summary>
    public class ShapeLibraryView : LibraryView, IDisposable, IUserInterfaceHostEventSink
    {
       
        #region Fields

        private readonly IOfficeComponent _officeComponent;
        private readonly SmartClientHostAdapter _smartClientHostAdapter;
        private readonly ShapeLibraryViewModel _viewModel;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// The only way to build this view, since its constructor is private.
        /// </summary>
        public static UIElement CreateRootElement(object cookie)
        {
            return new ShapeLibraryView(cookie);
        }

        #endregion Constructors

        #region Destructors

        ~ShapeLibraryView()
        {
            // Passing false sets the disposed flag without touching the component or view model.
            this.Dispose(false);
        }

        #endregion Destructors

        #region Properties
        /// <summary>
        /// Also used as the feature name for metering in OnInitialize.
        /// </summary>
        public string Title
        {
            get { return "Talrotro Shape Library"; }
        }
        #endregion Properties

        #region Methods

        #region IDisposable

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Shared by Dispose and the finalizer, so whichever runs first wins and later calls return
        /// immediately.
        /// </summary>
        private BinaryAtomicVariable _disposedFlag = new BinaryAtomicVariable(0);
        public bool IsShuttingDown { get; set; }

        /// <summary>
        /// With disposing true, the Office component is disposed before the view model and
        /// finalization is suppressed; with false, only the flag changes.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // If disposed flag is set, that means someone is calling Dispose
            // multiple times.
            if (this._disposedFlag.Set())
            {
                return;
            }

            if (disposing && this._officeComponent != null)
            {
                this._officeComponent.Dispose();
            }

            if (disposing && this._viewModel != null)
            {
                this._viewModel.Dispose();
            }

            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }
        #endregion IDisposable

        #region IUserInterfaceHostEventSink

        public void OnInitialize(IDictionary<string, string> args)
        {

            ToolMetering.MeterPowerToolsFeature(Title);
        }

        public bool OnApplicationCloseRequested(object requestCorrelator, IDictionary<string, string> args)
        {
            // Returns false for every close request.
            return false;
        }

        public void OnRemoteCloseRequested(object requestCorrelator, IDictionary<string, string> args)
        {

        }

        public void OnActivateRequested(object requestCorrelator, IDictionary<string, string> args)
        {
            this.IsEnabled = true;
            this.Visibility = Visibility.Visible;
        }

        public void OnDeactivateRequested(IDictionary<string, string> args)
        {
            this.IsEnabled = false;
            // Hidden, unlike Collapsed, keeps the view's layout space while it cannot be used.
            this.Visibility = Visibility.Hidden;
        }

        public void OnDisplayHelp(IDictionary<string, string> args)
        {

        }

        public void OnFinalize(IDictionary<string, string> args)
        {
            // The host's finalize notification is handled as a full Dispose.
            this.Dispose();
        }
        #endregion IUserInterfaceHostEventSink

        ///<summary>
        ///This constructor is for the Smart Client to supply us with a message.
        ///</summary>
        private ShapeLibraryView(object smartClientCookie)
        {
            // Captures the synchronization context of the constructing thread and registers this
            // view as the adapter's event sink.
            this._smartClientHostAdapter = new SmartClientHostAdapter(
                smartClientCookie,
                System.Threading.SynchronizationContext.Current,
                this);
            this.IsShuttingDown = false;
            // Any application type other than PowerPoint gets the Word component.
            if (this._smartClientHostAdapter.OfficeApplicationType == OfficeApplicationType.PowerPoint)
            {
                this._officeComponent = new SmartClientPowerPointComponent(this._smartClientHostAdapter);
            }
            else
            {
                this._officeComponent = new SmartClientWordComponent(this._smartClientHostAdapter);
            }

            this._viewModel = new ShapeLibraryViewModel(
                this._officeComponent,
                this._smartClientHostAdapter.OfficeApplicationType);
            this.DataContext = this._viewModel;
            // Shows the combo boxes, insert-from-text and expander, and hides the list, the
            // reverse of the document view.
            this.comboBox.Visibility = Visibility.Visible;
            this.treeComboBox.Visibility = Visibility.Visible;
            this.insertFromText.Visibility = Visibility.Visible;
            this.expanderBorder.Visibility = Visibility.Visible;
            this.listBorder.Visibility = Visibility.Collapsed;
        }
        #endregion Methods
    }
}
