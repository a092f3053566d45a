/*
 * Code-behind for the FileSystemView user control; it only loads the control's XAML content.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FileSystemView.xaml
    /// </summary>
    public partial class FileSystemView : UserControl
    {
        #region Constructors

        public FileSystemView()
        {
            this.InitializeComponent();
        }
        #endregion Constructors
    }
}
