using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.Infrastructure.Common.Types;
using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Point = System.Drawing.Point;

namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    public class SlideFileSystemViewModel: FileSystemViewModel
    {
        private DelegateCommand CreateDelegateCommand(IPowerPointComponent pptComponent, ItemViewModel slideVM, int insertIndex)
        {
            return new DelegateCommand((p) =>
            {
                Selection = slideVM;

                MsoTriState visible = MsoTriState.msoTrue;
                pptComponent.RentOfficeApplicationInstance<Application>(pptApp => { visible = pptApp.Visible; });

                if (SelectionOnly || pptComponent == null || visible != MsoTriState.msoTrue) return;
                try
                {
                    var result = pptComponent.RunMacro("InsertSlideWithMaster", FileSystemInfo.FullName, -1, "", insertIndex);

                    //Select slide after paste
                    if (result is Slide slide)
                        slide.Select();

                    result.Release();
                }
                catch (Exception ex)
                {
                    ex.Log(MethodInfo.GetCurrentMethod());
                }

            }, p => true);
        }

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

            string imageFile = fileSystemInfo.FullName + "." + Guid.NewGuid() + ".jpg";
            string previewImageFile = fileSystemInfo.FullName + "." + Guid.NewGuid() + ".jpg";
            syncContext.Send(a =>
            {
                slide.Export(imageFile, "jpg", 0, 0);
                slide.Export(previewImageFile, "jpg", 0, 0);
            }, null);

            var bytes = GetBytes(imageFile, true);
            imageStream = new MemoryStream(bytes);

            var previewBytes = GetBytes(previewImageFile, true);
            previewImageStream = new MemoryStream(previewBytes);
        }

        public static byte[] GetBytes(string filePath, bool deleteFile)
        {
            FileStream fs = File.Open(filePath, FileMode.Open);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            if (deleteFile) File.Delete(filePath);
            return bytes;
        }
    }
}
