/*
 * Builds one library entry for an image file: the display text is the file name without its
 * extension, and a 150-pixel thumbnail and a 300-pixel preview are decoded and added to Items as
 * one item through the SynchronizationContext. Metafiles (.emf and .wmf) are rasterised by
 * ConvertMetafileToImage. Other files are read fully into memory and decoded by WPF BitmapImage.
 * The second constructor also attaches a command that inserts the file as a picture into the
 * active PowerPoint slide, or into the active Word document when a Word component is given.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Media.Imaging;
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.Infrastructure.Common.Types;
using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Microsoft.Office.Core;


namespace Talrotro.OfficeTools.MediaLibrary.ViewModels.ShapeLibrary
{
    public class ImageFileSystemViewModel : FileSystemViewModel
    {
        /// <summary>
        /// Builds a display-only item with no insert command; the shape folder path from
        /// preferences goes to the base class.
        /// </summary>
        public ImageFileSystemViewModel(FileSystemInfo fileSystemInfo)
            : base(fileSystemInfo, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath)
        {
            // Example: Name "Star.png" has length 8 and Extension ".png" has length 4, so Text
            // becomes "Star"; an extension of length 0 keeps the whole name.
            var extensionLength = fileSystemInfo.Extension != null ? fileSystemInfo.Extension.Length : 0;
            Text = fileSystemInfo.Name.Substring(0, fileSystemInfo.Name.Length - extensionLength);
            // This single item is filled and added only inside the posted callback, never directly
            // in the constructor.
            var viewModel = new ItemViewModel();
            try
            {
                // Compares the suffix of the full path case-insensitively, so "LOGO.EMF" takes the
                // metafile branch.
                if (fileSystemInfo.FullName.EndsWith(".emf", StringComparison.InvariantCultureIgnoreCase) ||
                    fileSystemInfo.FullName.EndsWith(".wmf", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The metafile is converted twice, once per width, and the item is added even
                    // if a conversion returns null.
                    SynchronizationContext.Post(new SendOrPostCallback(
                        delegate
                        {
                    viewModel.Image = ConvertMetafileToImage(fileSystemInfo.FullName, 150);
                    viewModel.PreviewImage = ConvertMetafileToImage(fileSystemInfo.FullName, 300);
                    Items.Add(viewModel);
                }), null);
                    
                }
                else
                {
                        // Reads the whole file and closes it before posting, so the later decode
                        // works from memory rather than from an open file handle.
                        var fs = File.Open(fileSystemInfo.FullName, FileMode.Open, FileAccess.Read);
                        byte[] bResults = new byte[fs.Length];
                        fs.Read(bResults, 0, bResults.Length);
                        fs.Close();

                        // Uses two streams over the same bytes because each BitmapImage reads its
                        // own stream from the current position; one shared stream would already be
                        // at its end for the second decode.
                        MemoryStream imageStream = new MemoryStream(bResults);
                        MemoryStream previewImageStream = new MemoryStream(bResults);

                    SynchronizationContext.Post(new SendOrPostCallback(
                        delegate
                        {
                    BitmapImage image = null;
                    BitmapImage previewImage = null;

                    try
                    {
                        image = new BitmapImage();
                        image.BeginInit();
                                    // Only the width is set, so WPF scales the height to keep the
                                    // aspect ratio.
                                    image.DecodePixelWidth = 150;
                        image.StreamSource = imageStream;
                        image.EndInit();
                    }
                    catch (Exception exc)
                    {
                        exc.Log(MethodBase.GetCurrentMethod());
                                    // Returning here leaves the item without images and unadded,
                                    // so a file that fails to decode never appears in Items.
                                    return;
                    }

                    try
                    {
                        previewImage = new BitmapImage();
                        previewImage.BeginInit();
                                    previewImage.DecodePixelWidth = 300;
                        previewImage.StreamSource = previewImageStream;
                        previewImage.EndInit();
                    }
                    catch (Exception exc)
                    {
                        exc.Log(MethodBase.GetCurrentMethod());
                        return;
                    }

                    // Images are assigned only after both decodes have succeeded.
                    viewModel.Image = image;
                    viewModel.PreviewImage = previewImage;

                    Items.Add(viewModel);
                }), null);
                }
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Adds an insert command; PowerPoint is the target whenever wordComponent is null,
        /// otherwise Word is used.
        /// </summary>
        public ImageFileSystemViewModel(FileSystemInfo fileSystemInfo, IPowerPointComponent powerPointComponent, IWordComponent wordComponent)
            : base(fileSystemInfo, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath)
        {
            var extensionLength = fileSystemInfo.Extension != null ? fileSystemInfo.Extension.Length : 0;
            Text = fileSystemInfo.Name.Substring(0, fileSystemInfo.Name.Length - extensionLength);
            var viewModel = new ItemViewModel();

            // The can-execute predicate always returns true; the checks inside the callback decide
            // whether anything is inserted.
            viewModel.Command = new DelegateCommand(obj =>
            {
                if (wordComponent == null)
                {
                    powerPointComponent.RentOfficeApplicationInstance<Microsoft.Office.Interop.PowerPoint.Application>(pptApp =>
                    {
                        // Nothing is inserted while the PowerPoint application is not visible.
                        if (pptApp.Visible != MsoTriState.msoTrue) return;

                        var activePresentation = pptApp.ActivePresentation;

                        if (activePresentation == null) return;

                        Microsoft.Office.Interop.PowerPoint.Slide activeSlide = null;
                        Microsoft.Office.Interop.PowerPoint.Slides slides = null;

                        try
                        {
                            slides = activePresentation.Slides;

                            // With no slides, or when the active view's current item is not a
                            // Slide (the as cast yields null), activeSlide stays null and nothing
                            // is inserted.
                            activeSlide = slides.Count > 0 ? pptApp.ActiveWindow.View.Slide as Microsoft.Office.Interop.PowerPoint.Slide : null;

                            if (activeSlide != null)
                            {
                                // Inserts an embedded copy rather than a link (LinkToFile false,
                                // SaveWithDocument true), 20 points from the top-left corner, with
                                // -1 keeping the picture's own width and height.
                                var pictureShape = activeSlide.Shapes.AddPicture(fileSystemInfo.FullName, MsoTriState.msoFalse, MsoTriState.msoTrue, 20.0f, 20.0f, -1, -1);

                                if (pictureShape != null)
                                {
                                    // Makes the new picture the current selection in PowerPoint.
                                    pictureShape.Select(MsoTriState.msoCTrue);
                                    pictureShape.Release();
                                }
                            }
}
                        catch (Exception exc)
                        {
                           exc.Log(MethodBase.GetCurrentMethod());
                        }
                        finally
                        {
                            // Releases the slide, slide collection and presentation in the finally
                            // block so they are released on both the success path and the failure
                            // path.
                            if (activeSlide != null)
                            {
                                activeSlide.Release();
                                activeSlide = null;
                            }
                            slides.Release();
    
                            activePresentation.Release();
                        }
                    });
                }
                else
                {
                    wordComponent.RentOfficeApplicationInstance<Microsoft.Office.Interop.Word.Application>(wordApp =>
                    {
                        // As with PowerPoint, nothing is inserted while Word is hidden.
                        if (!wordApp.Visible) return;

                        var activeDocument = wordApp.ActiveDocument;

                        if (activeDocument == null) return;

                        try
                        {
                            var shapes = activeDocument.Shapes;
                            
                            // Adds the picture embedded, not linked, at 1 point from the top-left
                            // corner; the returned shape is not kept.
                            shapes.AddPicture(fileSystemInfo.FullName, MsoTriState.msoFalse, MsoTriState.msoTrue, 1, 1);
    }
                    catch (Exception exc)
    {
                            exc.Log(MethodBase.GetCurrentMethod());
                        }
                        finally
                        {
                            // The document obtained above is released whether the insert succeeded
                            // or threw.
                            activeDocument.Release();
                        }
                    });
                }
            }, obj => true);

            try
            {
                // The thumbnail and preview loading below matches the first constructor; only the
                // command set above differs.
                if (fileSystemInfo.FullName.EndsWith(".emf", StringComparison.InvariantCultureIgnoreCase) ||
                    fileSystemInfo.FullName.EndsWith(".wmf", StringComparison.InvariantCultureIgnoreCase))
                {
                    SynchronizationContext.Post(new SendOrPostCallback(
                        delegate
                        {
                            viewModel.Image = ConvertMetafileToImage(fileSystemInfo.FullName, 150);
                            viewModel.PreviewImage = ConvertMetafileToImage(fileSystemInfo.FullName, 300);
                            Items.Add(viewModel);
                        }), null);

                }
                else
                {
                    // The file is read fully into memory and closed before posting, as in the
                    // first constructor.
                    var fs = File.Open(fileSystemInfo.FullName, FileMode.Open, FileAccess.Read);
                    byte[] bResults = new byte[fs.Length];
                    fs.Read(bResults, 0, bResults.Length);
                    fs.Close();

                    // Two separate streams, one per decode, for the reason given in the first
                    // constructor.
                    MemoryStream imageStream = new MemoryStream(bResults);
                    MemoryStream previewImageStream = new MemoryStream(bResults);

                    SynchronizationContext.Post(new SendOrPostCallback(
                        delegate
                        {
                            BitmapImage image = null;
                            BitmapImage previewImage = null;

                            try
                            {
                                image = new BitmapImage();
                                image.BeginInit();
                                image.DecodePixelWidth = 150;
                                image.StreamSource = imageStream;
                                image.EndInit();
                            }
                            catch (Exception exc)
                            {
                                exc.Log(MethodBase.GetCurrentMethod());
                                // A failed decode leaves the item with its command but without
                                // images, and it is not added.
                                return;
                            }

                            try
                            {
                                previewImage = new BitmapImage();
                                previewImage.BeginInit();
                                previewImage.DecodePixelWidth = 300;
                                previewImage.StreamSource = previewImageStream;
                                previewImage.EndInit();
                            }
                            catch (Exception exc)
                            {
                                exc.Log(MethodBase.GetCurrentMethod());
                                return;
                            }

                            viewModel.Image = image;
                            viewModel.PreviewImage = previewImage;

                            // The item appears in Items only after both images have been set.
                            Items.Add(viewModel);
                        }), null);
                }
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Rasterises a metafile onto a white bitmap at its own size, writes it to a temporary PNG,
        /// and reads that back as a frozen-width BitmapImage. Returns null after logging any
        /// failure.
        /// </summary>
        public static BitmapImage ConvertMetafileToImage(string metafilePath, int width)
        {
            try
            {
                // The Bitmap takes the metafile's width and height, so the drawing below fills it
                // exactly.
                using (var metafile = Image.FromFile(metafilePath, true))
                using (var bitmap = new Bitmap(metafile))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    // Clearing to white before drawing gives transparent parts of the metafile a
                    // white background in the PNG.
                    graphics.Clear(Color.White);
                    graphics.DrawImage(metafile, 0, 0, metafile.Width, metafile.Height);

                    // A GUID file name keeps conversions of the same or different files from
                    // overwriting each other's temporary file.
                    var tempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                    bitmap.Save(tempFilePath, ImageFormat.Png);

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri(tempFilePath, UriKind.RelativeOrAbsolute);
                    // OnLoad reads the whole file during EndInit, which lets the temporary file be
                    // deleted straight afterwards.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    // Callers pass 150 for the thumbnail and 300 for the preview; the height
                    // follows the aspect ratio.
                    bitmapImage.DecodePixelWidth = width;
                    bitmapImage.EndInit();

                    File.Delete(tempFilePath);

                    return bitmapImage;
                }
            }
            catch (Exception exc)
            {
                exc.Log(MethodBase.GetCurrentMethod());
            }

            // Reached only after an exception was logged; callers then store null as the image.
            return null;
        }
    }
}
