/*
 * Lets the container key Word's component apart from PowerPoint's.
 */
namespace Talrotro.OfficeTools.Infrastructure.Office.Contracts
{
    public interface IWordComponent : IOfficeComponent
    {
    }
}
