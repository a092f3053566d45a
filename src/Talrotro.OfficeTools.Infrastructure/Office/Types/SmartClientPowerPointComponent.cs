/*
 * Binds the shared Office component to IPowerPointComponent, the key under which Program's logos
 * host registers it.
 */
namespace Talrotro.OfficeTools.Infrastructure.Office.Types
{
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.Util.ServiceAdapters;

    public class SmartClientPowerPointComponent : SmartClientOfficeComponent, IPowerPointComponent
    {
        public SmartClientPowerPointComponent(SmartClientHostAdapter hostAdapter)
            : base(hostAdapter)
        {
        }
    }
}
