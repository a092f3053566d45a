/*
 * Lets the container key PowerPoint's component apart from Word's.
 */
namespace Talrotro.OfficeTools.Infrastructure.Office.Contracts
{
    public interface IPowerPointComponent : IOfficeComponent
    {
    }
}
