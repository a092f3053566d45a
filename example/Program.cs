// Does the OfficeTools host's part: starts one Media Library pane in a window, over the Office stand-ins.
// Example shapes <shape folder> <image folder> | slides <template folder> <presentation folder>
//       | documents <document folder> | logos <logo shape folder> <logo image folder>
namespace Talrotro.OfficeTools.MediaLibrary.Example
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using Microsoft.Office.Core;
    using Talrotro.OfficeTools.Infrastructure.Common.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
    using Talrotro.OfficeTools.Infrastructure.Office.Types;
    using Talrotro.OfficeTools.Infrastructure.Preferences;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels;
    using Talrotro.OfficeTools.MediaLibrary.ViewModels.LogoLibrary;
    using Talrotro.OfficeTools.MediaLibrary.Views;
    using Talrotro.Util.ServiceAdapters;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// Builds the pane named by the first argument and sets its folders from the others. A
    /// PowerPoint instance is started for every pane, even documents. The pane then runs in a WPF
    /// window until that window closes.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF creates windows and controls only on a single-threaded apartment thread, so Main
        /// must run as STA.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // The pane name and one folder are required. A usage error or an unknown pane makes
            // Main return 1 before any window opens.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Example shapes|slides|documents|logos <folder> [<folder>]");
                return 1;
            }

            // The panes post their work to the user-interface thread.
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            var preferences = PreferencesManager.Instance.Preferences;
            var folder = args[1];
            // This folder is optional. With two arguments it is null, so shapes, slides and logos
            // get a null image or presentation folder, and documents ignores it.
            var secondFolder = args.Length > 2 ? args[2] : null;

            // PowerPoint with one open presentation of one slide.
            var powerPoint = new PowerPoint.ApplicationClass();
            // Selecting the slide makes it the active window's current slide, which is where
            // InsertSlideWithMaster, run as a macro, inserts copied slides after.
            powerPoint.Presentations.Add(MsoTriState.msoTrue).Slides.Add(1, PowerPoint.PpSlideLayout.ppLayoutBlank).Select();

            UIElement pane;
            switch (args[0])
            {
                case "shapes":
                    preferences.ShapeLibraryPreferences.ShapeFolderPath = folder;
                    preferences.ShapeLibraryPreferences.ImageFolderPath = secondFolder;
                    // The shape and slide panes are built from the PowerPoint application alone.
                    // The document and logo panes are given a Host holding their services instead.
                    pane = ShapeLibraryView.CreateRootElement(powerPoint);
                    break;

                case "slides":
                    preferences.SlideLibraryPreferences.TemplateFolderPath = folder;
                    preferences.SlideLibraryPreferences.PresentationFolderPath = secondFolder;
                    pane = SlideLibraryView.CreateRootElement(powerPoint);
                    break;

                case "documents":
                    preferences.DocumentPreferences.DocumentPath = folder;
                    var word = new Word.Application();
                    word.Documents.Add();
                    // Word is keyed as Word.Application, the static type of its variable. The Word
                    // component wraps that same instance with no event sink.
                    var wordHost = new Host()
                        .Register(word)
                        .Register<IWordComponent>(new SmartClientWordComponent(new SmartClientHostAdapter(word, SynchronizationContext.Current, null)));
                    // This is registered after the host is built because the view model's
                    // constructor takes the host itself.
                    wordHost.Register<IDocumentLibraryViewModel>(new DocumentLibraryViewModel(wordHost));
                    pane = new DocumentLibraryView(wordHost);
                    break;

                case "logos":
                    preferences.LogoLibraryPreferences.ShapeFolderPath = folder;
                    preferences.LogoLibraryPreferences.ImageFolderPath = secondFolder;
                    // The explicit type argument matters: Register keys on typeof(T), and
                    // powerPoint's static type is ApplicationClass. Without it,
                    // Resolve<PowerPoint.Application> would return null.
                    var powerPointHost = new Host()
                        .Register<PowerPoint.Application>(powerPoint)
                        .Register<IPowerPointComponent>(new SmartClientPowerPointComponent(new SmartClientHostAdapter(powerPoint, SynchronizationContext.Current, null)));
                    pane = new LibraryView { DataContext = new LogoLibraryViewModel(powerPointHost) };
                    break;

                default:
                    Console.Error.WriteLine("Unknown pane: " + args[0]);
                    return 1;
            }

            var hostArgs = new Dictionary<string, string>();
            // Only a pane that implements the sink gets OnInitialize and OnFinalize, and both
            // calls receive the same empty dictionary.
            var sink = pane as IUserInterfaceHostEventSink;
            if (sink != null)
            {
                sink.OnInitialize(hostArgs);
            }

            var window = new Window { Title = "Talrotro Media Library", Width = 360, Height = 640, Content = pane };
            window.Closed += (s, e) =>
            {
                if (sink != null)
                {
                    sink.OnFinalize(hostArgs);
                }
            };
            // Run shows the window and blocks until the application shuts down, by default when
            // its last window closes. Its exit code, normally 0, becomes the process exit code.
            return new Application().Run(window);
        }
    }

    // The host's container, holding the services the panes resolve.
    internal class Host : IContainer
    {
        /// <summary>
        /// The container holds one service per exact type, with no lookup by base type or
        /// interface.
        /// </summary>
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>
        /// A second registration of the same type replaces the first. Returning this lets
        /// registrations chain.
        /// </summary>
        public Host Register<T>(T service)
        {
            this._services[typeof(T)] = service;
            return this;
        }

        /// <summary>
        /// A missing service gives default(T), which is null for reference types, rather than an
        /// exception.
        /// </summary>
        public T Resolve<T>()
        {
            T instance;
            this.TryResolve(out instance);
            return instance;
        }

        public bool TryResolve<T>(out T instance)
        {
            object service;
            var found = this._services.TryGetValue(typeof(T), out service);
            instance = found ? (T)service : default(T);
            return found;
        }
    }
}
