/*
 * Base user control whose XAML layout the document, shape and slide library views share; the
 * cookie constructor ignores its argument.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LibraryView.xaml
    /// </summary>
    public partial class LibraryView : UserControl
    {
        public LibraryView()
        {
            this.InitializeComponent();
        }

        public LibraryView(object cookie) : this()
        { }
    }
}
