// Stand-in for Microsoft Office's core interop type MsoShapeType.
namespace Microsoft.Office.Core
{
    public enum MsoShapeType
    {
        msoAutoShape = 1,
        msoGroup = 6,
        msoLine = 9,
        msoPicture = 13,
        msoTable = 19
    }
}
