namespace Talrotro.OfficeTools.Infrastructure.Office.Contracts
{
    using System;

    // An Office application that hosts a pane.
    public interface IOfficeComponent : IDisposable
    {
        double OfficeVersion { get; }

        object RunMacro(string name, params object[] args);

        void RentOfficeApplicationInstance<T>(Action<T> action);
    }
}
