/*
 * Builds the slide items for one presentation file, each with a thumbnail, a larger preview and a
 * command that inserts that slide into PowerPoint. The constructor tries three sources in turn.
 * The first is the in-memory slides holder, used only in process. The second is the media cache
 * manager. The last is opening the file read-only and exporting every slide. Opening, exporting
 * and closing run synchronously through the synchronization context. Bitmap creation, adding to
 * Items and writing the cache are posted to that context and finish later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.Infrastructure.Common.Types;
using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Talrotro.OfficeTools.MediaLibrary.Caching;
using Talrotro.Util.ServiceAdapters;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Point = System.Drawing.Point;

namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    public class SlideFileSystemViewModel: FileSystemViewModel
    {
        public SlideFileSystemViewModel(FileSystemInfo fileSystemInfo, IPowerPointComponent pptComponent)
            : base(fileSystemInfo, PreferencesManager.Instance.Preferences.SlideLibraryPreferences.TemplateFolderPath)
        {
            var preferences = PreferencesManager.Instance.Preferences.SlideLibraryPreferences;
            bool isRunningOutOfProcess = this.RunningOutOfProcess(pptComponent);
            ObservableCollection<ItemViewModel> items = this.Items;

            // In process, reuse the slides already read.
            if (!isRunningOutOfProcess &&
                SlidesInMemoryHolder.Instance.isInitialized(preferences.TemplateFolderPath, preferences.PresentationFolderPath) &&
                SlidesInMemoryHolder.Instance.getItems(fileSystemInfo, ref items))
            {
                this.Items = items;
                return;
            }

            // With no mediaCacheManager this branch is skipped and the presentation is always read
            // directly.
            if (this.mediaCacheManager != null && this.mediaCacheManager.Deserialize(fileSystemInfo, ref items, OfficeApplicationType.PowerPoint))
            {
                // The cached slides get their commands again.
                this.Items = items;
                foreach (var item in this.Items)
                {
                    // Commands are not restored from the cache, so each item gets a fresh one
                    // bound to its stored SlideIndex.
                    item.Command = CreateDelegateCommand(pptComponent, item, item.SlideIndex);
                }
            }
            else
            {
                // Open the presentation read-only and without a window, and make an item a slide.
                Presentation presentation = null;
                // Send blocks until the delegate has run, so presentation is set, or still null
                // after a logged failure, before the check below.
                this.SynchronizationContext.Send(obj =>
                {
                    try
                    {
                        pptComponent.RentOfficeApplicationInstance<Application>(pptApp =>
                        {
                            // The flags open the file read-only, not as untitled, and without a
                            // window.
                            presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                        });
                    }
                    catch (Exception e)
                    {
                        e.Log(MethodInfo.GetCurrentMethod());
                    }
                }, null);
                if (presentation == null)
                {
                    // A failed open adds no items and writes neither the cache nor the holder, so
                    // a later view model for this file tries again.
                    return;
                }

                Slides slides = presentation.Slides;
                try
                {
                    // PowerPoint collections are 1-based, so slideIndex runs from 1 to Count and
                    // is also the index stored on the item and used by its command.
                    for (int slideIndex = 1; slideIndex <= slides.Count; slideIndex++)
                    {
                        Slide slide = slides[slideIndex];
                        ItemViewModel slideVM = AddItemViewModel(slide, this.FileSystemInfo, this.SynchronizationContext, slide.Name, null, this.Items, slideIndex, 0);
                        // The command is attached after creation because it needs the item itself.
                        slideVM.Command = CreateDelegateCommand(pptComponent, slideVM, slideIndex);
                        // The slide's images were already exported synchronously inside
                        // AddItemViewModel, so the COM object can be released here.
                        slide.Release();
                    }
                }
                finally
                {
                    slides.Release();
                    // Close goes through the context like the open did, and the presentation is
                    // released only after Close returns.
                    this.SynchronizationContext.Send(obj => presentation.Close(), null);
                    presentation.Release();
                }
                if (this.mediaCacheManager != null)
                {
                    // This is posted after the per-slide Add callbacks. On a context that runs
                    // posts in order, the cache is written once every item is in Items.
                    this.SynchronizationContext.Post(obj => this.mediaCacheManager.Serialize(this.FileSystemInfo, this.Items), null);
                }
            }

            if (!isRunningOutOfProcess)
            {
                // items is the collection read at the start, or the one filled from the cache, so
                // the holder gets the same collection that Items shows.
                SlidesInMemoryHolder.Instance.insertItems(fileSystemInfo, ref items, preferences.TemplateFolderPath, preferences.PresentationFolderPath);
            }
        }

        /// <summary>
        /// Clicking always selects the item. The insert macro runs only outside selection-only mode
        /// and while PowerPoint is visible, receiving the file path and the 1-based slide index.
        /// </summary>
        private DelegateCommand CreateDelegateCommand(IPowerPointComponent pptComponent, ItemViewModel slideVM, int insertIndex)
        {
            return new DelegateCommand((p) =>
            {
                Selection = slideVM;

                MsoTriState visible = MsoTriState.msoTrue;
                // If the callback never runs, visible stays msoTrue and the insert still proceeds.
                pptComponent.RentOfficeApplicationInstance<Application>(pptApp => { visible = pptApp.Visible; });

                if (SelectionOnly || pptComponent == null || visible != MsoTriState.msoTrue) return;
                try
                {
                    var result = pptComponent.RunMacro("InsertSlideWithMaster", FileSystemInfo.FullName, -1, "", insertIndex);

                    //Select slide after paste
                    if (result is Slide slide)
                        slide.Select();

                    // The returned object is released whether or not it was a Slide. Any exception
                    // from the macro or the selection is only logged.
                    result.Release();
                }
                catch (Exception ex)
                {
                    ex.Log(MethodInfo.GetCurrentMethod());
                }

            }, p => true);
        }

        /// <summary>
        /// Returns the item before it is in items and before it has images. Bitmap decoding and the
        /// Add are posted to syncContext. slideIndex and shapeIndex are only stored on the item.
        /// </summary>
        public static ItemViewModel AddItemViewModel(Slide slide, FileSystemInfo fileSystemInfo, SynchronizationContext syncContext, string itemName, ICommand command, ICollection<ItemViewModel> items, int slideIndex, int shapeIndex)
        {
            MemoryStream imageStream = null;
            MemoryStream previewImageStream = null;
            GetImageStreams(slide, fileSystemInfo, syncContext, out imageStream, out previewImageStream);
            var itemViewModel = new ItemViewModel()
            {
                Name = itemName,
                Command = command,
            };

            itemViewModel.SlideIndex = slideIndex;
            itemViewModel.ShapeIndex = shapeIndex;

            syncContext.Post(a =>
            {
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // Both exports are full-size. Only the decode width differs, 144 pixels for
                    // the thumbnail and 288 for the preview, and the height keeps the aspect
                    // ratio.
                    image.DecodePixelWidth = 144;
                    image.StreamSource = imageStream;
                    image.EndInit();

                    BitmapImage previewImage = new BitmapImage();
                    previewImage.BeginInit();
                    previewImage.DecodePixelWidth = 288;
                    previewImage.StreamSource = previewImageStream;
                    previewImage.EndInit();

                    itemViewModel.Image = image;
                    itemViewModel.ImageStream = imageStream;
                    itemViewModel.PreviewImage = previewImage;
                    itemViewModel.PreviewImageStream = previewImageStream;

                    // If decoding throws, the error is logged and the item is never added,
                    // although the caller already holds it.
                    items.Add(itemViewModel);
                }
                catch (Exception ex)
                {
                    ex.Log(MethodInfo.GetCurrentMethod());
                }
            }, null);

            return itemViewModel;
        }

        public static void GetImageStreams(Slide slide, FileSystemInfo fileSystemInfo, SynchronizationContext syncContext, out MemoryStream imageStream, out MemoryStream previewImageStream)
        {
            imageStream = null;
            previewImageStream = null;

            // The temporary files sit beside the source file under fresh GUIDs, so deck.pptx
            // yields deck.pptx.<guid>.jpg. This keeps the two exports and concurrent readers from
            // sharing a name.
            string imageFile = fileSystemInfo.FullName + "." + Guid.NewGuid() + ".jpg";
            string previewImageFile = fileSystemInfo.FullName + "." + Guid.NewGuid() + ".jpg";
            // Send makes both exports finish before the files are read below.
            syncContext.Send(a =>
            {
                slide.Export(imageFile, "jpg", 0, 0);
                slide.Export(previewImageFile, "jpg", 0, 0);
            }, null);

            // Each file is deleted right after reading, leaving only the in-memory streams.
            var bytes = GetBytes(imageFile, true);
            imageStream = new MemoryStream(bytes);

            var previewBytes = GetBytes(previewImageFile, true);
            previewImageStream = new MemoryStream(previewBytes);
        }

        public static byte[] GetBytes(string filePath, bool deleteFile)
        {
            // The file is read with a single Read call into an array sized to its length, then
            // closed and, if asked, deleted.
            FileStream fs = File.Open(filePath, FileMode.Open);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            if (deleteFile) File.Delete(filePath);
            return bytes;
        }
    }
}
