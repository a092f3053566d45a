/*
 * Builds the item list for one Word document in the media library, with a thumbnail and a preview
 * image rendered from the document's enhanced metafile bytes. The constructor tries three sources
 * in order. The first is the in-memory shape holder, used only when running in process. The second
 * is the media cache. The last opens the file read-only and hidden through Word interop on the
 * synchronization context. On the file path, AddItemViewModel reads the EMF bytes with
 * GetImageStreams and posts the conversion with ConvertMetaStreamToImage; the document is then
 * closed and released, and the items are posted to the cache for serialization.
 */
namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Infrastructure.Common.Extensions;
    using Infrastructure.Common.Types;
    using Infrastructure.Office.Contracts;
    using Infrastructure.Preferences;
    using MediaLibrary.Caching;
    using MediaLibrary.ViewModels;
    using Util.ServiceAdapters;
    using Application = Microsoft.Office.Interop.Word.Application;
    using Document = Microsoft.Office.Interop.Word.Document;

    public class DocumentFileSystemViewModel : FileSystemViewModel
    {
        const int CF_ENHMETAFILE = 14;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        static extern IntPtr GetClipboardData(uint uFormat);

        [DllImport("gdi32.dll")]
        static extern uint GetEnhMetaFileBits(IntPtr hemf, uint cbBuffer, [Out] byte[] lpbBuffer);

        [DllImport("gdi32.dll")]
        static extern bool DeleteEnhMetaFile(IntPtr hemf);

        /// <summary>
        /// Items from the cache or from the file get a command that selects the item and may open
        /// the document in Word; items from the in-memory holder are used as returned.
        /// </summary>
        public DocumentFileSystemViewModel(FileSystemInfo fileSystemInfo, Application app, IWordComponent wordComponent)
            : base(fileSystemInfo, PreferencesManager.Instance.Preferences.DocumentPreferences.DocumentPath)
        {
            // Checked before any source is tried, so a null app fails even when the in-memory
            // holder could have supplied the items.
            if (app == null)
            {
                throw new ArgumentNullException("app");
            }
            Document document = null;
            bool isRunningOutOfProcess = this.RunningOutOfProcess(wordComponent);
            // Passed by ref so the holder or the cache can fill or replace the list before it is
            // assigned back to Items.
            ObservableCollection<ItemViewModel> items = this.Items;
            // Short-circuit order matters: the holder is only asked for items when running in
            // process and the holder is initialized for the current document path.
            if (!isRunningOutOfProcess &&
            ShapesInMemoryHolder.Instance.isInitialized(PreferencesManager.Instance.Preferences.DocumentPreferences.DocumentPath, null) &&
            ShapesInMemoryHolder.Instance.getItems(fileSystemInfo,ref items))
            {
                this.Items = items;
                // Returning here skips the insertItems call at the end, so items that came from
                // the holder are not stored again.
                return;
            }
            else if (this.mediaCacheManager != null && this.mediaCacheManager.Deserialize(fileSystemInfo, ref items, OfficeApplicationType.WordDocument))
            {
                this.Items = items;
                // Each deserialized item gets a new command built here, using the same
                // selection-then-open logic as the file path.
                foreach (var item  in Items)
                {
                    // Copied per iteration so each command's closure selects the item it was
                    // created for.
                    ItemViewModel documentVM = item;
                    var command = new DelegateCommand(p =>
                    {
                        this.Selection = documentVM;
                        // The selection is always updated; opening the document visibly happens
                        // only when not in selection-only mode, a Word component exists and Word
                        // is visible.
                        if (this.SelectionOnly || wordComponent == null || !app.Visible)
                            return;
                        try
                        {
                            app.Documents.Open(fileSystemInfo.FullName);
                        }
                        catch (Exception e)
                        {
                            // An open failure is logged and swallowed; the selection made above
                            // stays in place.
                            e.Log(MethodInfo.GetCurrentMethod());
                        }
                    }, p => true);
                    item.Command = command;
                }
            }
            else
            {
                // Send is synchronous, so when it returns, document holds the opened document or
                // is still null after a logged failure.
                this.SynchronizationContext.Send(obj =>
                {
                  try { 
                    document = app.Documents.Open(fileSystemInfo.FullName, ReadOnly: true, Visible: false);
                    }
                    catch (Exception e)
                    {
                        e.Log(MethodInfo.GetCurrentMethod());
                    }
                }, null);
                // When the open failed, construction ends with Items unchanged, and nothing is
                // cached or stored in the holder.
                if (document == null)
                    return;
                // Still null when the command is built; the lambda reads this captured variable
                // when it runs, so after the assignment below it selects the new item.
                ItemViewModel documentVM = null;
                ICommand command = new DelegateCommand(p =>
                {
                    this.Selection = documentVM;
                    if (this.SelectionOnly || wordComponent == null || !app.Visible)
                        return;
                    try
                    {
                        app.Documents.Open(fileSystemInfo.FullName);
                    }
                    catch (Exception e)
                    {
                        e.Log(MethodInfo.GetCurrentMethod());
                    }
                }, p => true);
                try
                {
                    // Items is only the target collection; the item is added to it later by a
                    // posted callback, not by this call.
                    documentVM = AddItemViewModel(document, this.FileSystemInfo, this.SynchronizationContext, document.Name, command, Items);
                }
                finally
                {
                    // In finally so the hidden document is closed even if reading its image fails.
                    // Close goes through the sync context first, and the COM object is released
                    // afterwards.
                    this.SynchronizationContext.Send(obj =>
                    {
                        document.Close();
                    }, null);
                    document.Release();
                }
                if (this.mediaCacheManager != null)
                {
                    // Posted after AddItemViewModel's own post, so on a context that runs posts in
                    // order the new item is already in Items when serialized.
                    this.SynchronizationContext.Post(obj => this.mediaCacheManager.Serialize(this.FileSystemInfo, this.Items), null);
                }
            }
            if (!isRunningOutOfProcess)
                ShapesInMemoryHolder.Instance.insertItems(fileSystemInfo, ref items,
                    PreferencesManager.Instance.Preferences.DocumentPreferences.DocumentPath);
        }

        /// <summary>
        /// Returns the item at once with only Name and Command set. The images and the insertion
        /// into items happen later in a callback posted to syncContext, so the caller holds the
        /// item before the collection contains it.
        /// </summary>
        public static ItemViewModel AddItemViewModel(
            Document document,
            FileSystemInfo fileSystemInfo,
            SynchronizationContext syncContext,
            String itemName,
            ICommand command,
            ICollection<ItemViewModel> items)
        {
            System.IO.MemoryStream imageStream = null;
            System.IO.MemoryStream previewImageStream = null;
            // Runs synchronously, so the metafile bytes are read before the caller closes the
            // document.
            GetImageStreams(document, fileSystemInfo, syncContext, out imageStream, out previewImageStream);
            ItemViewModel itemViewModel = new ItemViewModel { Name = itemName, Command = command };

            syncContext.Post(obj =>
            {
                try
                {
                    // 144 and 288 are decode pixel widths: the thumbnail is 144 px wide and the
                    // preview 288 px, both from the same bytes. Each conversion reads its own
                    // stream.
                    var source = ConvertMetaStreamToImage(imageStream, 144);
                    var previewSource = ConvertMetaStreamToImage(previewImageStream, 288);
                    itemViewModel.Image = source;
                    itemViewModel.ImageStream = imageStream;
                    itemViewModel.PreviewImage = previewSource;
                    itemViewModel.PreviewImageStream = previewImageStream;
                    // ConvertMetaStreamToImage logs and returns null on failure, so an item can be
                    // added with null images. This catch covers failures in the assignments or the
                    // Add.
                    items.Add(itemViewModel);
                }
                catch (Exception e)
                {
                    e.Log(MethodInfo.GetCurrentMethod());
                }
            }, null);
            return itemViewModel;
        }

        public static void GetImageStreams(Document document, FileSystemInfo fileSystemInfo, SynchronizationContext syncContext, out System.IO.MemoryStream imageStream, out System.IO.MemoryStream previewImageStream)
        {
            byte[] emfData = null;
            imageStream = null;
            previewImageStream = null;
            // Invoked on the calling thread's own dispatcher, so the read completes before the
            // streams are built below.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                emfData = (byte[])document.Content.EnhMetaFileBits;
            });
            // Both streams wrap the same byte array, but each has its own position, so reading one
            // does not move the other.
            imageStream = new System.IO.MemoryStream(emfData);
            previewImageStream = new System.IO.MemoryStream(emfData);
        }

        /// <summary>
        /// Loads the metafile through GDI+ and rasterizes it into a Bitmap at the metafile's own
        /// size. It saves that bitmap as PNG into memory, then decodes it into a BitmapImage scaled
        /// to the given pixel width; with only the width set, the height keeps the aspect ratio.
        /// Any failure is logged and yields null.
        /// </summary>
        public static BitmapImage ConvertMetaStreamToImage(System.IO.MemoryStream metafileStream, int width)
        {
            try
            {
                using (System.IO.MemoryStream tempStream = new System.IO.MemoryStream())
                using (var metafileImage = System.Drawing.Image.FromStream(metafileStream, true))
                using (Bitmap tempMetafileBitmap = new Bitmap(metafileImage))
                {
                    using (var g = System.Drawing.Graphics.FromImage(tempMetafileBitmap))
                    {
                    }
                    tempMetafileBitmap.Save(tempStream, ImageFormat.Png);
                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.StreamSource = tempStream;
                    // OnLoad decodes fully during EndInit, so the image stays usable after
                    // tempStream is disposed.
                    imageSource.CacheOption = BitmapCacheOption.OnLoad;
                    imageSource.DecodePixelWidth = width;
                    imageSource.EndInit();
                    tempStream.Dispose();
                    return imageSource;
                }
            }
            catch (Exception e)
            {
                e.Log(MethodInfo.GetCurrentMethod());
            }
            return null;
        }
    }
}
