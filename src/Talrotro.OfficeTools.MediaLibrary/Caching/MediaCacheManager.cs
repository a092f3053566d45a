/*
 * Caches lists of media items on disk, one binary file per source, and rebuilds their WPF bitmaps
 * when reading them back. Serialize writes a collection with a shared BinaryFormatter. That
 * formatter's surrogate writes the ObservableCollection as an array, and its binder limits which
 * types deserialization can resolve. Deserialize finds the file by the same naming scheme and
 * rejects it if the source was written after it. It then rebuilds the images, decoding directly
 * for most applications and re-encoding as PNG for Word documents. Each public method logs a
 * failure and returns false instead of throwing.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.MediaLibrary.ViewModels;
using Talrotro.Util.ServiceAdapters;

namespace Talrotro.OfficeTools.MediaLibrary.Caching
{
    public class MediaCacheManager
    {
        /// <summary>
        /// Folder prefix for every cache file name; GetCacheFileName joins it to the file name with
        /// a backslash.
        /// </summary>
        private string cachePath;
        /// <summary>
        /// One formatter is shared by Serialize and Deserialize and configured in the constructor,
        /// so writing and reading use the same surrogate and binder.
        /// </summary>
        private BinaryFormatter bf = new BinaryFormatter();
        private SurrogateSelector ss = new SurrogateSelector();

        // Lets the cache read back only the types it writes: the items, their image streams and their collection.
        private class CachedTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Types are matched only by full name and the assembly name is ignored. A name not in
            /// this list throws SerializationException, which Deserialize catches and turns into
            /// false.
            /// </summary>
            private static readonly Type[] cachedTypes =
                { typeof(ObservableCollection<ItemViewModel>), typeof(ItemViewModel[]), typeof(ItemViewModel), typeof(MemoryStream) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (var cachedType in cachedTypes)
                {
                    if (cachedType.FullName == typeName) return cachedType;
                }
                throw new SerializationException("MediaLibrary: Not a cached type: " + typeName);
            }
        }

        public MediaCacheManager(string path)
        {
            this.cachePath = path;

            InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Initializing CacheManager");

            // Without this surrogate the collection would be written field by field. With it, only
            // its items are stored, as an array. The context state All applies the surrogate for
            // every streaming purpose.
            this.ss.AddSurrogate(typeof(ObservableCollection<ItemViewModel>),
                new StreamingContext(StreamingContextStates.All),
                new ObservableCollectionSerializationSurrogate<ItemViewModel>());
            bf.SurrogateSelector = ss;
            bf.Binder = new CachedTypesBinder();
        }

        /// <summary>
        /// Creates the parent folder of a file path when it is missing. Returns false only when
        /// creation throws. A bare file name with an empty directory part counts as already
        /// present.
        /// </summary>
        private bool EnsureDirectoryExists(string path)
        {
            var folder = Path.GetDirectoryName(path);
            if (folder.Length > 0 && !Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                    return true;
                }
                catch (Exception e)
                {
                    e.Log(MethodInfo.GetCurrentMethod());
                    return false;
                }
            }
            else return true;
        }

        /// <summary>
        /// Equal times count as valid. Example: a source written at 10:00 with a cache written at
        /// 10:05 gives true. If the source is edited at 10:10, the result is false and the caller
        /// must rebuild the cache.
        /// </summary>
        private bool ValidateCache(FileSystemInfo sourceFileSystemInfo, FileSystemInfo cachedFileSystemInfo)
        {
            InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Validating cache => Source: " + sourceFileSystemInfo.FullName + " Cached: " +
                cachedFileSystemInfo.FullName);

            if (sourceFileSystemInfo.LastWriteTime <= cachedFileSystemInfo.LastWriteTime)
            {
                return true;
            }
            return false;
        }

        private string GetCacheFileName(FileSystemInfo fileSystemInfo)
        {
            // The hash of the full path keeps apart sources of the same name in other folders.
            using (var sha256 = SHA256.Create())
            {
                // SHA-256 gives 32 bytes, which become 64 hex characters once the dashes are
                // removed. For example, logo.png under a cachePath of C:\Cache becomes
                // C:\Cache\logo.png.<64 hex>.cached.
                var pathHash = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(fileSystemInfo.FullName))).Replace("-", string.Empty);
                return cachePath + "\\"  + fileSystemInfo.Name + "." + pathHash + ".cached";
            }
        }

        /// <summary>
        /// Builds a 144-pixel-wide thumbnail and a 288-pixel preview from the streams stored with
        /// each item. It stops at the first item that fails, leaving earlier items rebuilt and
        /// later ones untouched.
        /// </summary>
        private bool ReconstructBitmaps(ref ObservableCollection<ItemViewModel> items)
        {
            InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Reconstructing bitmaps from cache.");

            foreach (ItemViewModel item in items)
            {
                try
                {
                    item.Image = new BitmapImage();
                    BitmapImage bmp = item.Image as BitmapImage;
                    bmp.BeginInit();
                    // Only the width is set, so WPF scales the height to keep the aspect ratio.
                    bmp.DecodePixelWidth = 144;
                    MemoryStream tmpStream = item.ImageStream as MemoryStream;
                    // The bitmap reads from the stream's current position, so the stream is
                    // rewound first in case deserialization or an earlier load left it at the end.
                    tmpStream.Seek(0, SeekOrigin.Begin);
                    bmp.StreamSource = tmpStream;
                    bmp.EndInit();

                    item.PreviewImage = new BitmapImage();
                    BitmapImage bmpPrv = item.PreviewImage as BitmapImage;
                    bmpPrv.BeginInit();
                    bmpPrv.DecodePixelWidth = 288;
                    MemoryStream tmpStreamPrv = item.PreviewImageStream as MemoryStream;
                    tmpStreamPrv.Seek(0, SeekOrigin.Begin);
                    bmpPrv.StreamSource = tmpStreamPrv;
                    bmpPrv.EndInit();
                }
                catch (Exception e)
                {
                    e.Log(MethodInfo.GetCurrentMethod());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Word route. Each stored image is decoded with System.Drawing and re-encoded as PNG into
        /// a new stream, and that one stream feeds both the thumbnail and the preview.
        /// </summary>
        private bool ReconstructBitmapsForDoc(ref ObservableCollection<ItemViewModel> items)
        {
            InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Reconstructing bitmaps for doc from cache.");

            foreach (ItemViewModel item in items)
            {
                try
                {
                    MemoryStream tmpStream = item.ImageStream as MemoryStream;

                    // necessary conversion to return noAlpha & RGB32 bitmaps
                    using (MemoryStream ms = new MemoryStream(tmpStream.ToArray()))
                    using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                    using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img))
                    {
                        // Not disposed here, because it remains the StreamSource of both bitmaps
                        // built below.
                        MemoryStream out_ms = new MemoryStream();
                        bmp.Save(out_ms, System.Drawing.Imaging.ImageFormat.Png);

                        item.Image = new BitmapImage();
                        BitmapImage bmpBm = item.Image as BitmapImage;
                        bmpBm.BeginInit();
                        bmpBm.StreamSource = out_ms;
                        // OnLoad makes the bitmap decode the whole stream during EndInit, so the
                        // same stream can be reused for the preview.
                        bmpBm.CacheOption = BitmapCacheOption.OnLoad;
                        bmpBm.DecodePixelWidth = 144;
                        bmpBm.EndInit();

                        item.PreviewImage = new BitmapImage();
                        BitmapImage bmpPrv = item.PreviewImage as BitmapImage;
                        bmpPrv.BeginInit();
                        // The thumbnail load left the position at the end; without this rewind the
                        // preview would read no data.
                        out_ms.Seek(0, SeekOrigin.Begin);
                        bmpPrv.StreamSource = out_ms;
                        bmpPrv.CacheOption = BitmapCacheOption.OnLoad;
                        bmpPrv.DecodePixelWidth = 288;
                        bmpPrv.EndInit();

                        // clean up
                        tmpStream.Close();
                        ms.Dispose();
                        img.Dispose();
                        bmp.Dispose();
                    }
                }
                catch (Exception e)
                {
                    e.Log(MethodInfo.GetCurrentMethod());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When the cache file is missing or stale, returns false and leaves items unchanged.
        /// Otherwise items is replaced by the deserialized collection before the bitmaps are
        /// rebuilt. A rebuild failure therefore returns false with items already replaced.
        /// </summary>
        public bool Deserialize(FileSystemInfo fileSystemInfo, ref ObservableCollection<ItemViewModel> items, OfficeApplicationType appType)
        {
            try
            {
                InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Deserializing from cache: " + fileSystemInfo.FullName);


                // get the filename
                var cacheFileName = GetCacheFileName(fileSystemInfo);

                if (!File.Exists(cacheFileName))
                {
                    return false;
                }

                // if we get this far, we know the cached file exists, now we need to validate it
                FileInfo cachedFileInfo = new FileInfo(cacheFileName);

                if (!this.ValidateCache(fileSystemInfo, cachedFileInfo))
                {
                    return false;
                }

                // if we get this far, the cached file is valid => deserialize it
                using (FileStream fs = new FileStream(cacheFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fs.Position = 0;
                    // The `as` cast yields null if the root object is another allowed type. The
                    // rebuild loop then throws, and the catch below turns that into false.
                    ObservableCollection<ItemViewModel> cache = bf.Deserialize(fs) as ObservableCollection<ItemViewModel>;
                    items = cache;

                    fs.Close();

                    // Every application type other than WordDocument takes the direct decoding
                    // route.
                    if (appType != OfficeApplicationType.WordDocument)
                    {
                        if (!ReconstructBitmaps(ref items)) return false;
                    }
                    else { if (!ReconstructBitmapsForDoc(ref items)) return false; }
                }

                return true;
            }
            catch (Exception e)
            {
                e.Log(MethodInfo.GetCurrentMethod());
                return false;
            }

        }
        /// <summary>
        /// FileMode.Create overwrites any earlier cache file for the same source. The new
        /// last-write time is what ValidateCache later compares against the source.
        /// </summary>
        public bool Serialize(FileSystemInfo fileSystemInfo, ObservableCollection<ItemViewModel> items)
        {

            try
            {
                InfrastructureLogger.SafeWrite(TraceLevel.Info, "MediaLibrary: Serializing to cache.");

                // get the filename
                var cacheFileName = GetCacheFileName(fileSystemInfo);

                // Serialization is skipped and false is returned when the cache folder cannot be
                // created.
                if (!this.EnsureDirectoryExists(cacheFileName)) return false;

                using (var stream = new FileStream(cacheFileName, FileMode.Create))
                {
                    bf.Serialize(stream, items);
                    stream.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                e.Log(MethodInfo.GetCurrentMethod());
                return false;
            }
        }
    }
}
