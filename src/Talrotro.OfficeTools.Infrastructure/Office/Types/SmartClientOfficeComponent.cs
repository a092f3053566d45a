/*
 * Serves a pane the Office application held by its host adapter. The version and macros come from
 * late-bound dynamic calls on that application, and an instance of a requested type is lent to a
 * callback. When the host is not of that type, a PowerPoint instance is started once, reused, and
 * released by Dispose.
 */
namespace Talrotro.OfficeTools.Infrastructure.Office.Types
{
    using System;
    using System.Globalization;
    using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.Util.ServiceAdapters;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;

    // The Office application of the window the Smart Client opened a pane in.
    public abstract class SmartClientOfficeComponent : IOfficeComponent
    {
        private readonly SmartClientHostAdapter _hostAdapter;

        // PowerPoint started to read shape files when the host application is not PowerPoint.
        private PowerPoint.Application _pptApp;

        protected SmartClientOfficeComponent(SmartClientHostAdapter hostAdapter)
        {
            this._hostAdapter = hostAdapter;
        }

        public double OfficeVersion
        {
            get
            {
                string version = ((dynamic)this._hostAdapter.Application).Version;
                // The invariant culture makes "16.0" parse as 16 on every locale. A version that
                // is not a number throws FormatException.
                return double.Parse(version, CultureInfo.InvariantCulture);
            }
        }

        public object RunMacro(string name, params object[] args)
        {
            return ((dynamic)this._hostAdapter.Application).Run(name, args);
        }

        public void RentOfficeApplicationInstance<T>(Action<T> action)
        {
            if (this._hostAdapter.Application is T)
            {
                action((T)this._hostAdapter.Application);
                return;
            }

            if (this._pptApp == null)
            {
                this._pptApp = new PowerPoint.ApplicationClass();
            }

            // This throws InvalidCastException when T is neither the host application's type nor
            // PowerPoint's, and by then PowerPoint has already been started.
            action((T)(object)this._pptApp);
        }

        public void Dispose()
        {
            this._pptApp.Release();
            this._pptApp = null;
        }
    }
}
