/*
 * Kinds of Office host, of which SmartClientHostAdapter picks only PowerPoint or Word.
 */
namespace Talrotro.Util.ServiceAdapters
{
    public enum OfficeApplicationType
    {
        PowerPoint,
        Word,
        WordDocument
    }
}
