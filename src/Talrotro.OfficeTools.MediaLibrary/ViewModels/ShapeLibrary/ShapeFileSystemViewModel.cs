using Talrotro.OfficeTools.Infrastructure.Common.Extensions;
using Talrotro.OfficeTools.Infrastructure.Common.Types;
using Talrotro.OfficeTools.Infrastructure.Office.Contracts;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Talrotro.OfficeTools.MediaLibrary.Caching;
using Talrotro.Util.ServiceAdapters;
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using MsoShapeType = Microsoft.Office.Core.MsoShapeType;
using MsoTriState = Microsoft.Office.Core.MsoTriState;
using Word = Microsoft.Office.Interop.Word;

namespace Talrotro.OfficeTools.MediaLibrary.ViewModels.ShapeLibrary
{
	public class ShapeFileSystemViewModel : FileSystemViewModel
	{
		public struct PptShapeExtents
		{
			public double Width { get; set; }
			public double Height { get; set; }
		}

		private const int _sleepInterval = 50;

		public ShapeFileSystemViewModel.PptShapeExtents AdjustPPTShapeExtents(double origWidth, double origHeight, double maxSize)
		{
			ShapeFileSystemViewModel.PptShapeExtents result = default(ShapeFileSystemViewModel.PptShapeExtents);
			if (origWidth > origHeight)
			{
				double height = maxSize / origWidth * origHeight;
				result.Width = maxSize;
				result.Height = height;
			}
			else
			{
				double width = maxSize / origHeight * origWidth;
				result.Width = width;
				result.Height = maxSize;
			}
			return result;
		}

		public ShapeFileSystemViewModel(FileSystemInfo fileSystemInfo, IPowerPointComponent _powerPointComponent, IWordComponent _wordComponent) : base(fileSystemInfo, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath)
		{
			IOfficeComponent officeComponent = (IOfficeComponent)_powerPointComponent ?? _wordComponent;
			bool flag = base.RunningOutOfProcess(officeComponent);
			ObservableCollection<ItemViewModel> observableCollection = base.Items;
			if (!flag && ShapesInMemoryHolder.Instance.isInitialized(PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ImageFolderPath) && ShapesInMemoryHolder.Instance.getItems(fileSystemInfo, ref observableCollection))
			{
				base.Items = observableCollection;
				return;
			}
			Microsoft.Office.Interop.PowerPoint.Presentation presentation = null;
			if (this.mediaCacheManager.Deserialize(fileSystemInfo, ref observableCollection, OfficeApplicationType.PowerPoint))
			{
				base.Items = observableCollection;
				using (System.Collections.Generic.IEnumerator<ItemViewModel> enumerator = base.Items.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ItemViewModel shapeVM = enumerator.Current;
						int sourceSlideIndexZ = shapeVM.SlideIndex;
						int sourceShapeIndexZ = shapeVM.ShapeIndex;
						DelegateCommand command = new DelegateCommand(delegate(object p)
						{
							if (this.SelectionOnly)
							{
								return;
							}
							if (_wordComponent == null)
							{
								_powerPointComponent.RentOfficeApplicationInstance<Microsoft.Office.Interop.PowerPoint.Application>(delegate(Microsoft.Office.Interop.PowerPoint.Application pptApp)
								{
									bool flag2 = pptApp.Visible == MsoTriState.msoTrue;
									if (flag2)
									{
										Microsoft.Office.Interop.PowerPoint.Presentation activePresentation = pptApp.ActivePresentation;
										bool flag3 = activePresentation != null;
										if (flag3)
										{
											Slides slides = null;
											Slide slide = null;
											Shapes shapes = null;
											Slides sourceSlides = null;
											Slide sourceSlide = null;
											Shapes sourceShapes = null;
											Shape sourceShape = null;
											try
											{
												slides = activePresentation.Slides;
												slide = ((slides.Count > 0) ? (pptApp.ActiveWindow.View.Slide as Microsoft.Office.Interop.PowerPoint.Slide) : null);
												bool flag4 = slide != null;
												if (flag4)
												{
													shapes = slide.Shapes;
													presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
													sourceSlides = presentation.Slides;
													sourceSlide = sourceSlides[sourceSlideIndexZ];
													sourceShapes = sourceSlide.Shapes;
													sourceShape = sourceShapes[sourceShapeIndexZ];
													sourceShape.Copy();
													Thread.Sleep(50);
													shapes.PasteSpecial(PpPasteDataType.ppPasteEnhancedMetafile, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
												}
											}
											catch (Exception e)
											{
												e.Log(MethodBase.GetCurrentMethod());
											}
											finally
											{
												bool flag5 = sourceSlides != null;
												if (flag5)
												{
													sourceSlides.Release();
												}
												bool flag6 = sourceSlide != null;
												if (flag6)
												{
													sourceSlide.Release();
												}
												bool flag7 = sourceShapes != null;
												if (flag7)
												{
													sourceShapes.Release();
												}
												bool flag8 = sourceShape != null;
												if (flag8)
												{
													sourceShape.Release();
												}
												bool flag9 = shapes != null;
												if (flag9)
												{
													shapes.Release();
												}
												bool flag10 = slide != null;
												if (flag10)
												{
													slide.Release();
												}
												bool flag11 = slides != null;
												if (flag11)
												{
													slides.Release();
												}
												activePresentation.Release();
												bool flag12 = presentation != null;
												if (flag12)
												{
													presentation.Close();
													presentation.Release();
												}
											}
										}
									}
								});
								return;
							}
							_wordComponent.RentOfficeApplicationInstance<Word.Application>(delegate(Word.Application wordApp)
							{
								bool visible = wordApp.Visible;
								if (visible)
								{
									Word.Document activeDocument = wordApp.ActiveDocument;
									bool flag2 = activeDocument != null;
									if (flag2)
									{
										Microsoft.Office.Interop.PowerPoint.Slides sourceSlides = null;
										Microsoft.Office.Interop.PowerPoint.Slide sourceSlide = null;
										Microsoft.Office.Interop.PowerPoint.Shapes sourceShapes = null;
										Microsoft.Office.Interop.PowerPoint.Shape sourceShape = null;
										_wordComponent.RentOfficeApplicationInstance<Microsoft.Office.Interop.PowerPoint.Application>(delegate(Microsoft.Office.Interop.PowerPoint.Application pptApp)
										{
											try
											{
												bool flag3 = activeDocument.ActiveWindow != null;
												if (flag3)
												{
													presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
													sourceSlides = presentation.Slides;
													sourceSlide = sourceSlides[sourceSlideIndexZ];
													sourceShapes = sourceSlide.Shapes;
													sourceShape = sourceShapes[sourceShapeIndexZ];
													sourceShape.Copy();
													Thread.Sleep(50);
													Word.Selection selection = activeDocument.ActiveWindow.Selection;
													object placement = Type.Missing;
													object link = Type.Missing;
													object displayAsIcon = Type.Missing;
													object dummy = Type.Missing;
													object dataType = Word.WdPasteDataType.wdPasteEnhancedMetafile;
													object iconIndex = Type.Missing;
													object iconLabel = Type.Missing;
													selection.PasteSpecial(ref placement, ref link, ref displayAsIcon, ref dummy, ref dataType, ref iconIndex, ref iconLabel);
													activeDocument.ActiveWindow.Selection.ShapeRange.WrapFormat.Type = Word.WdWrapType.wdWrapInline;
												}
											}
											catch (Exception e)
											{
												e.Log(MethodBase.GetCurrentMethod());
											}
											finally
											{
												bool flag4 = sourceSlides != null;
												if (flag4)
												{
													sourceSlides.Release();
												}
												bool flag5 = sourceSlide != null;
												if (flag5)
												{
													sourceSlide.Release();
												}
												bool flag6 = sourceShapes != null;
												if (flag6)
												{
													sourceShapes.Release();
												}
												bool flag7 = sourceShape != null;
												if (flag7)
												{
													sourceShape.Release();
												}
												activeDocument.Release();
												bool flag8 = presentation != null;
												if (flag8)
												{
													presentation.Close();
													presentation.Release();
												}
											}
										});
									}
								}
							});
						}, (object p) => true);
						shapeVM.Command = command;
					}
				}
			}
			else
			{
				Microsoft.Office.Interop.PowerPoint.Presentation internalPresentation = null;
				Slides internalSlides = null;
				Slide internalSlide = null;
				Master internalSlideMaster = null;
				Shapes internalShapes = null;
				Slides slides2 = null;
				int slideCount = -1;
				this.SynchronizationContext.Send(delegate(object obj)
				{
					try
					{
						officeComponent.RentOfficeApplicationInstance<Microsoft.Office.Interop.PowerPoint.Application>(delegate(Microsoft.Office.Interop.PowerPoint.Application pptApp)
						{
							presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
							internalPresentation = pptApp.Presentations.Add(MsoTriState.msoFalse);
						});
					}
					catch (Exception e)
					{
						e.Log(MethodBase.GetCurrentMethod());
						return;
					}
					slides2 = presentation.Slides;
					slideCount = slides2.Count;
					internalSlides = internalPresentation.Slides;
					if (internalSlides.Count == 0)
					{
						internalSlides.Add(1, PpSlideLayout.ppLayoutBlank);
					}
					internalSlide = internalSlides[1];
					internalShapes = internalSlide.Shapes;
					internalSlideMaster = internalSlide.Master;
				}, null);
				if (presentation == null)
				{
					return;
				}
				int slideIndex = 1;
				while (slideIndex <= slideCount)
				{
					Slide slide2 = null;
					Shapes shapes2 = null;
					int shapeCount = 0;
					this.SynchronizationContext.Send(delegate(object a)
					{
						slide2 = slides2[slideIndex];
						slideIndex = slide2.SlideIndex;
						shapes2 = slide2.Shapes;
						shapeCount = shapes2.Count;
					}, null);
					int shapeIndex = 1;
					while (shapeIndex <= shapeCount)
					{
						ItemViewModel shapeVM = null;
						int sourceSlideIndex;
						int sourceShapeIndex;
						Microsoft.Office.Interop.PowerPoint.Shape shape = null;
						Microsoft.Office.Interop.PowerPoint.Shape internalShape = null;
						string itemName = null;
						this.SynchronizationContext.Send(delegate(object a)
						{
							try
							{
								shape = shapes2[shapeIndex];
								bool unsupportedType = shape.Type != MsoShapeType.msoAutoShape && shape.Type != MsoShapeType.msoPicture && shape.Type != MsoShapeType.msoGroup && shape.Type != MsoShapeType.msoTable;
								if (unsupportedType)
								{
									shape.Release();
								}
								else
								{
									try
									{
										shape.Copy();
										Thread.Sleep(50);
										internalShapes.PasteSpecial(PpPasteDataType.ppPasteEnhancedMetafile, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
										ShapeFileSystemViewModel.PptShapeExtents pptShapeExtents = this.AdjustPPTShapeExtents((double)shape.Width, (double)shape.Height, internalSlideMaster.Height);
										internalShape = internalShapes[1];
										internalShape.Left = (float)((int)(internalSlideMaster.Width - pptShapeExtents.Width) / 2);
										internalShape.Top = (float)((int)(internalSlideMaster.Height - pptShapeExtents.Height) / 2);
										internalShape.Width = (float)((int)pptShapeExtents.Width);
										internalShape.Height = (float)((int)pptShapeExtents.Height);
										itemName = internalShape.Name;
									}
									catch (Exception e2)
									{
										e2.Log(MethodBase.GetCurrentMethod());
									}
								}
							}
							catch (Exception e3)
							{
								e3.Log(MethodBase.GetCurrentMethod());
							}
						}, null);
						bool flag2 = internalShape != null;
						if (flag2)
						{
							sourceShapeIndex = shapeIndex;
							sourceSlideIndex = slideIndex;
							DelegateCommand command = new DelegateCommand(delegate(object p)
							{
								base.Selection = shapeVM;
								if (this.SelectionOnly)
								{
									return;
								}
								if (_wordComponent == null)
								{
									_powerPointComponent.RentOfficeApplicationInstance<Microsoft.Office.Interop.PowerPoint.Application>(delegate(Microsoft.Office.Interop.PowerPoint.Application pptApp)
									{
										bool flag4 = pptApp.Visible == MsoTriState.msoTrue;
										if (flag4)
										{
											Microsoft.Office.Interop.PowerPoint.Presentation activePresentation = pptApp.ActivePresentation;
											bool flag5 = activePresentation != null;
											if (flag5)
											{
												Slides slides = null;
												Slide slide = null;
												Shapes shapes = null;
												Slides sourceSlides = null;
												Slide sourceSlide = null;
												Shapes sourceShapes = null;
												Shape sourceShape = null;
												try
												{
													slides = activePresentation.Slides;
													slide = ((slides.Count > 0) ? (pptApp.ActiveWindow.View.Slide as Microsoft.Office.Interop.PowerPoint.Slide) : null);
													bool flag6 = slide != null;
													if (flag6)
													{
														shapes = slide.Shapes;
														presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
														sourceSlides = presentation.Slides;
														sourceSlide = sourceSlides[sourceSlideIndex];
														sourceShapes = sourceSlide.Shapes;
														sourceShape = sourceShapes[sourceShapeIndex];
														sourceShape.Copy();
														Thread.Sleep(50);
														shapes.PasteSpecial(PpPasteDataType.ppPasteEnhancedMetafile, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
													}
												}
												catch (Exception e)
												{
													e.Log(MethodBase.GetCurrentMethod());
												}
												finally
												{
													bool flag7 = sourceSlides != null;
													if (flag7)
													{
														sourceSlides.Release();
													}
													bool flag8 = sourceSlide != null;
													if (flag8)
													{
														sourceSlide.Release();
													}
													bool flag9 = sourceShapes != null;
													if (flag9)
													{
														sourceShapes.Release();
													}
													bool flag10 = sourceShape != null;
													if (flag10)
													{
														sourceShape.Release();
													}
													bool flag11 = shapes != null;
													if (flag11)
													{
														shapes.Release();
													}
													bool flag12 = slide != null;
													if (flag12)
													{
														slide.Release();
													}
													bool flag13 = slides != null;
													if (flag13)
													{
														slides.Release();
													}
													activePresentation.Release();
													bool flag14 = presentation != null;
													if (flag14)
													{
														presentation.Close();
														presentation.Release();
													}
												}
											}
										}
									});
									return;
								}
								_wordComponent.RentOfficeApplicationInstance<Word.Application>(delegate(Word.Application wordApp)
								{
									bool visible = wordApp.Visible;
									if (visible)
									{
										Word.Document activeDocument = wordApp.ActiveDocument;
										bool flag4 = activeDocument != null;
										if (flag4)
										{
											Microsoft.Office.Interop.PowerPoint.Slides sourceSlides = null;
											Microsoft.Office.Interop.PowerPoint.Slide sourceSlide = null;
											Microsoft.Office.Interop.PowerPoint.Shapes sourceShapes = null;
											Microsoft.Office.Interop.PowerPoint.Shape sourceShape = null;
											_wordComponent.RentOfficeApplicationInstance<Microsoft.Office.Interop.PowerPoint.Application>(delegate(Microsoft.Office.Interop.PowerPoint.Application pptApp)
											{
												try
												{
													bool flag5 = activeDocument.ActiveWindow != null;
													if (flag5)
													{
														presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
														sourceSlides = presentation.Slides;
														sourceSlide = sourceSlides[sourceSlideIndex];
														sourceShapes = sourceSlide.Shapes;
														sourceShape = sourceShapes[sourceShapeIndex];
														sourceShape.Copy();
														Thread.Sleep(50);
														Word.Selection selection = activeDocument.ActiveWindow.Selection;
														object placement = Type.Missing;
														object link = Type.Missing;
														object displayAsIcon = Type.Missing;
														object dummy = Type.Missing;
														object dataType = Word.WdPasteDataType.wdPasteEnhancedMetafile;
														object iconIndex = Type.Missing;
														object iconLabel = Type.Missing;
														selection.PasteSpecial(ref placement, ref link, ref displayAsIcon, ref dummy, ref dataType, ref iconIndex, ref iconLabel);
														activeDocument.ActiveWindow.Selection.ShapeRange.WrapFormat.Type = Word.WdWrapType.wdWrapInline;
													}
												}
												catch (Exception e)
												{
													e.Log(MethodBase.GetCurrentMethod());
												}
												finally
												{
													bool flag6 = sourceSlides != null;
													if (flag6)
													{
														sourceSlides.Release();
													}
													bool flag7 = sourceSlide != null;
													if (flag7)
													{
														sourceSlide.Release();
													}
													bool flag8 = sourceShapes != null;
													if (flag8)
													{
														sourceShapes.Release();
													}
													bool flag9 = sourceShape != null;
													if (flag9)
													{
														sourceShape.Release();
													}
													activeDocument.Release();
													bool flag10 = presentation != null;
													if (flag10)
													{
														presentation.Close();
														presentation.Release();
													}
												}
											});
										}
									}
								});
							}, (object p) => true);
							shapeVM = SlideFileSystemViewModel.AddItemViewModel(internalSlide, base.FileSystemInfo, this.SynchronizationContext, itemName, command, base.Items, slideIndex, shapeIndex);
							this.SynchronizationContext.Send(delegate(object a)
							{
								internalShape.Delete();
							}, null);
							internalShape.Release();
							shape.Release();
						}
						shapeIndex++;
					}
					shapes2.Release();
					slide2.Release();
					slideIndex++;
				}
				internalShapes.Release();
				internalSlides.Release();
				internalSlideMaster.Release();
				this.SynchronizationContext.Send(delegate(object a)
				{
					internalPresentation.Close();
				}, null);
				internalPresentation.Release();
				slides2.Release();
				this.SynchronizationContext.Send(delegate(object a)
				{
					presentation.Close();
				}, null);
				presentation.Release();
				if (this.mediaCacheManager != null)
				{
					this.SynchronizationContext.Post(delegate(object a) { this.mediaCacheManager.Serialize(base.FileSystemInfo, base.Items); }, null);
				}
			}
			if (!flag)
			{
				ShapesInMemoryHolder.Instance.insertItems(fileSystemInfo, ref observableCollection, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ImageFolderPath);
			}
		}
	}
}
