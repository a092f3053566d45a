/*
 * Slide library view for a smart client host, always backed by a PowerPoint component. The
 * constructor wraps the host cookie in a SmartClientHostAdapter bound to the current
 * synchronization context and builds a SlideLibraryViewModel over the component. The host drives
 * the view through the event sink methods: initialize records usage, activate and deactivate
 * toggle it, and finalize disposes the component and view model once.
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
    /// Interaction logic for SlideLibraryView.xaml
    /// </summary>
    public class SlideLibraryView : LibraryView, IDisposable, IUserInterfaceHostEventSink
    {
        #region Fields

        private readonly IOfficeComponent _officeComponent;
        private readonly SmartClientHostAdapter _smartClientHostAdapter;
        private readonly SlideLibraryViewModel _viewModel;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Host entry point; the constructor is public here, so the view can also be built
        /// directly.
        /// </summary>
        public static UIElement CreateRootElement(object cookie)
        {
            return new SlideLibraryView(cookie);
        }

        ~SlideLibraryView()
        {
            // Finalizer path: sets the disposed flag without disposing the managed component or
            // view model.
            this.Dispose(false);
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Passed to metering as the feature name when the host initializes the view.
        /// </summary>
        public string Title
        {
            get { return "Talrotro Slide Library View"; }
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
        /// Set by the first Dispose call from either path; every later call returns at once.
        /// </summary>
        private BinaryAtomicVariable _disposedFlag = new BinaryAtomicVariable(0);
        public bool IsShuttingDown { get; set; }

        /// <summary>
        /// True comes from Dispose or OnFinalize and releases the component, then the view model,
        /// then suppresses finalization; false comes from the finalizer.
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
            // Re-enables the view and makes it visible again after a deactivation.
            this.IsEnabled = true;
            this.Visibility = Visibility.Visible;
        }

        public void OnDeactivateRequested(IDictionary<string, string> args)
        {
            this.IsEnabled = false;
            // Disabled and Hidden, so the view keeps its layout space but takes no input.
            this.Visibility = Visibility.Hidden;
        }

        public void OnDisplayHelp(IDictionary<string, string> args)
        {

        }

        public void OnFinalize(IDictionary<string, string> args)
        {
            // The host's finalize notification disposes through the public method, the same as a
            // consumer call.
            this.Dispose();
        }

        #endregion IUserInterfaceHostEventSink

        ///<summary>
        ///This constructor is for the Smart Client to supply us with a message.
        ///</summary>
        public SlideLibraryView(object smartClientCookie)
        {
            // Captures the constructing thread's synchronization context for the adapter, with
            // this view as the event sink.
            this._smartClientHostAdapter = new SmartClientHostAdapter(
                smartClientCookie,
                System.Threading.SynchronizationContext.Current,
                this);
            // Unlike the shape view, the host's application type is not checked; the component is
            // always PowerPoint.
            this._officeComponent = new SmartClientPowerPointComponent(this._smartClientHostAdapter);
            this.IsShuttingDown = false;

            this._viewModel = new SlideLibraryViewModel(this._officeComponent);
            this.DataContext = this._viewModel;
            // Shows the combo boxes, insert-from-text and expander, and hides the list used by the
            // document view.
            this.comboBox.Visibility = Visibility.Visible;
            this.treeComboBox.Visibility = Visibility.Visible;
            this.insertFromText.Visibility = Visibility.Visible;
            this.expanderBorder.Visibility = Visibility.Visible;
            this.listBorder.Visibility = Visibility.Collapsed;
        }
        #endregion Methods
    }
}
