/*
 * Binds the shared Office component to IWordComponent, the key under which Program's documents
 * host registers it.
 */
namespace Talrotro.OfficeTools.Infrastructure.Office.Types
{
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.Util.ServiceAdapters;

    public class SmartClientWordComponent : SmartClientOfficeComponent, IWordComponent
    {
        public SmartClientWordComponent(SmartClientHostAdapter hostAdapter)
            : base(hostAdapter)
        {
        }
    }
}
