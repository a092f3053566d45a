using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Talrotro.OfficeTools.Infrastructure.Common.Contracts;
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.Infrastructure.Common.Types;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using IContainer = Talrotro.OfficeTools.Infrastructure.Common.Contracts.IContainer;

namespace Talrotro.OfficeTools.MediaLibrary.ViewModels.LogoLibrary
{
	/// <summary>
	/// Standard logo library
	/// </summary>
	public class LogoLibraryViewModel : ShapeLibraryViewModel, ILogoLibraryViewModel
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public LogoLibraryViewModel(IContainer container): base(container, 
			PreferencesManager.Instance.Preferences.LogoLibraryPreferences.ShapeFolderPath,
			PreferencesManager.Instance.Preferences.LogoLibraryPreferences.ImageFolderPath)
		{
			
		}
	}
}
