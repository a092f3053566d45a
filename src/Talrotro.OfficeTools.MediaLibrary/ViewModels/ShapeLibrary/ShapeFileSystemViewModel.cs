/*
 * Builds the item list for one PowerPoint file in the shape library and gives each item a command
 * that inserts that shape into the document the user is working in. The constructor tries three
 * sources in turn. First, when running in-process, it uses the in-memory holder. Next it tries the
 * media cache, and after that it opens the file in PowerPoint, pastes each supported shape onto a
 * hidden scratch slide to size and name it, then adds an item through
 * SlideFileSystemViewModel.AddItemViewModel. Office calls made while loading run through
 * SynchronizationContext.Send, and every COM object taken along the way is released explicitly
 * with Release. Items built by PowerPoint are posted to the cache, and in-process results are
 * stored in the in-memory holder.
 */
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
		/// <summary>
		/// Width and height pair returned by AdjustPPTShapeExtents and used to place the pasted
		/// copy on the scratch slide.
		/// </summary>
		public struct PptShapeExtents
		{
			public double Width { get; set; }
			public double Height { get; set; }
		}

		/// <summary>
		/// Pause in milliseconds between copying a shape to the clipboard and pasting it.
		/// </summary>
		private const int _sleepInterval = 50;

		/// <summary>
		/// Scales the box so its longer side equals maxSize and keeps the aspect ratio. For
		/// example, 200 by 100 with maxSize 540 gives 540 by 270. Equal sides take the else branch,
		/// so both become maxSize. If both sides are zero, the double division yields NaN.
		/// </summary>
		public PptShapeExtents AdjustPPTShapeExtents(double origWidth, double origHeight, double maxSize)
		{
			PptShapeExtents result = default(PptShapeExtents);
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

		public ShapeFileSystemViewModel(FileSystemInfo fileSystemInfo, IPowerPointComponent powerPointComponent, IWordComponent wordComponent) : base(fileSystemInfo, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath)
		{
			// Uses the PowerPoint component when one is given and otherwise the Word one; this
			// decides the out-of-process check and which application loads the file.
			IOfficeComponent officeComponent = (IOfficeComponent)powerPointComponent ?? wordComponent;
			bool isRunningOutOfProcess = base.RunningOutOfProcess(officeComponent);
			ObservableCollection<ItemViewModel> items = base.Items;
			// Fast path, taken only in-process: the holder must be initialized for the current
			// shape and image folder paths and must return items for this file.
			if (!isRunningOutOfProcess && ShapesInMemoryHolder.Instance.isInitialized(PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ImageFolderPath) && ShapesInMemoryHolder.Instance.getItems(fileSystemInfo, ref items))
			{
				base.Items = items;
				return;
			}
			Presentation presentation = null;
			// Second path: items restored from the media cache. Each restored item gets its
			// Command rebuilt here from its stored SlideIndex and ShapeIndex.
			if (this.mediaCacheManager.Deserialize(fileSystemInfo, ref items, OfficeApplicationType.PowerPoint))
			{
				base.Items = items;
				foreach (ItemViewModel shapeVM in base.Items)
				{
					// Copied into locals so that each command closure keeps its own item's
					// indexes.
					int sourceSlideIndex = shapeVM.SlideIndex;
					int sourceShapeIndex = shapeVM.ShapeIndex;
					DelegateCommand command = new DelegateCommand(delegate(object p)
					{
						// In selection-only mode, clicking an item inserts nothing.
						if (this.SelectionOnly)
						{
							return;
						}
						// A null Word component means the target is PowerPoint, and the shape is
						// pasted onto the slide shown in the active window.
						if (wordComponent == null)
						{
							powerPointComponent.RentOfficeApplicationInstance<Application>(delegate(Application pptApp)
							{
								if (pptApp.Visible == MsoTriState.msoTrue)
								{
									Presentation activePresentation = pptApp.ActivePresentation;
									if (activePresentation != null)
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
											// A presentation with no slides, or a view whose
											// current slide is not a Slide, leaves slide null, so
											// nothing is opened or pasted.
											slide = ((slides.Count > 0) ? (pptApp.ActiveWindow.View.Slide as Slide) : null);
											if (slide != null)
											{
												shapes = slide.Shapes;
												// Opens the source file read-only and without a
												// window, then copies the shape at the stored
												// indexes.
												presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
												sourceSlides = presentation.Slides;
												sourceSlide = sourceSlides[sourceSlideIndex];
												sourceShapes = sourceSlide.Shapes;
												sourceShape = sourceShapes[sourceShapeIndex];
												sourceShape.Copy();
												Thread.Sleep(_sleepInterval);
												// Pastes as an enhanced metafile, so the inserted
												// result is a picture of the shape.
												shapes.PasteSpecial(PpPasteDataType.ppPasteEnhancedMetafile, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
											}
										}
										catch (Exception e)
										{
											e.Log(MethodBase.GetCurrentMethod());
										}
										finally
										{
											// Releases every COM reference that was obtained,
											// releases the active presentation whether or not a
											// paste happened, and closes the source presentation
											// if it was opened.
											if (sourceSlides != null)
											{
												sourceSlides.Release();
											}
											if (sourceSlide != null)
											{
												sourceSlide.Release();
											}
											if (sourceShapes != null)
											{
												sourceShapes.Release();
											}
											if (sourceShape != null)
											{
												sourceShape.Release();
											}
											if (shapes != null)
											{
												shapes.Release();
											}
											if (slide != null)
											{
												slide.Release();
											}
											if (slides != null)
											{
												slides.Release();
											}
											activePresentation.Release();
											if (presentation != null)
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
						// Word target: the shape is copied from PowerPoint and pasted at the
						// current selection of the active Word document.
						wordComponent.RentOfficeApplicationInstance<Word.Application>(delegate(Word.Application wordApp)
						{
							if (wordApp.Visible)
							{
								Word.Document activeDocument = wordApp.ActiveDocument;
								if (activeDocument != null)
								{
									Slides sourceSlides = null;
									Slide sourceSlide = null;
									Shapes sourceShapes = null;
									Shape sourceShape = null;
									// The PowerPoint application is rented through the Word
									// component, because the source shape still has to come from a
									// PowerPoint presentation.
									wordComponent.RentOfficeApplicationInstance<Application>(delegate(Application pptApp)
									{
										try
										{
											if (activeDocument.ActiveWindow != null)
											{
												presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
												sourceSlides = presentation.Slides;
												sourceSlide = sourceSlides[sourceSlideIndex];
												sourceShapes = sourceSlide.Shapes;
												sourceShape = sourceShapes[sourceShapeIndex];
												sourceShape.Copy();
												Thread.Sleep(_sleepInterval);
												Word.Selection selection = activeDocument.ActiveWindow.Selection;
												// Optional by-ref COM arguments are passed as
												// Type.Missing, so only the data type is chosen.
												object placement = Type.Missing;
												object link = Type.Missing;
												object displayAsIcon = Type.Missing;
												object dummy = Type.Missing;
												object dataType = Word.WdPasteDataType.wdPasteEnhancedMetafile;
												object iconIndex = Type.Missing;
												object iconLabel = Type.Missing;
												selection.PasteSpecial(ref placement, ref link, ref displayAsIcon, ref dummy, ref dataType, ref iconIndex, ref iconLabel);
												// Makes the pasted picture inline with the text at
												// the selection.
												activeDocument.ActiveWindow.Selection.ShapeRange.WrapFormat.Type = Word.WdWrapType.wdWrapInline;
											}
										}
										catch (Exception e)
										{
											e.Log(MethodBase.GetCurrentMethod());
										}
										finally
										{
											if (sourceSlides != null)
											{
												sourceSlides.Release();
											}
											if (sourceSlide != null)
											{
												sourceSlide.Release();
											}
											if (sourceShapes != null)
											{
												sourceShapes.Release();
											}
											if (sourceShape != null)
											{
												sourceShape.Release();
											}
											activeDocument.Release();
											if (presentation != null)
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
			else
			{
				// Slow path: reads the file through PowerPoint itself.
				Presentation internalPresentation = null;
				Slides internalSlides = null;
				Slide internalSlide = null;
				Master internalSlideMaster = null;
				Shapes internalShapes = null;
				Slides presentationSlides = null;
				int slideCount = -1;
				// Send runs the delegate synchronously on the context's thread, so the assignments
				// inside are visible once it returns.
				this.SynchronizationContext.Send(delegate(object obj)
				{
					try
					{
						officeComponent.RentOfficeApplicationInstance<Application>(delegate(Application pptApp)
						{
							presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
							// A new presentation without a window serves as a scratch area for
							// pasting and measuring shapes.
							internalPresentation = pptApp.Presentations.Add(MsoTriState.msoFalse);
						});
					}
					catch (Exception e)
					{
						e.Log(MethodBase.GetCurrentMethod());
						// On failure presentation stays null, and the constructor returns after
						// this Send with no items.
						return;
					}
					presentationSlides = presentation.Slides;
					slideCount = presentationSlides.Count;
					internalSlides = internalPresentation.Slides;
					// Makes sure a blank slide exists to paste onto.
					if (internalSlides.Count == 0)
					{
						internalSlides.Add(1, PpSlideLayout.ppLayoutBlank);
					}
					internalSlide = internalSlides[1];
					internalShapes = internalSlide.Shapes;
					// The master's Width and Height are used as the slide size for scaling and
					// centring.
					internalSlideMaster = internalSlide.Master;
				}, null);
				if (presentation == null)
				{
					return;
				}
				int slideIndex = 1;
				while (slideIndex <= slideCount)
				{
					Slide presentationSlide = null;
					Shapes presentationShapes = null;
					int shapeCount = 0;
					this.SynchronizationContext.Send(delegate(object a)
					{
						presentationSlide = presentationSlides[slideIndex];
						// slideIndex is reset from the slide's own SlideIndex, so the item records
						// the index PowerPoint reports.
						slideIndex = presentationSlide.SlideIndex;
						presentationShapes = presentationSlide.Shapes;
						shapeCount = presentationShapes.Count;
					}, null);
					int shapeIndex = 1;
					while (shapeIndex <= shapeCount)
					{
						ItemViewModel shapeVM = null;
						int sourceSlideIndex;
						int sourceShapeIndex;
						Shape shape = null;
						Shape internalShape = null;
						string itemName = null;
						this.SynchronizationContext.Send(delegate(object a)
						{
							try
							{
								shape = presentationShapes[shapeIndex];
								// Only autoshapes, pictures, groups and tables are listed. Any
								// other shape is released here and leaves internalShape null, so
								// no item is made for it.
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
										Thread.Sleep(_sleepInterval);
										internalShapes.PasteSpecial(PpPasteDataType.ppPasteEnhancedMetafile, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
										// Fits the copy to the slide height and then centres it.
										// With a 720 by 540 master and a 200 by 100 shape, the
										// size becomes 540 by 270, Left is (720-540)/2 = 90 and
										// Top is (540-270)/2 = 135. The cast happens before the
										// division, so the division is integer division.
										PptShapeExtents pptShapeExtents = this.AdjustPPTShapeExtents(shape.Width, shape.Height, internalSlideMaster.Height);
										// The copy made for the previous item is deleted after
										// that item is created, so index 1 is the copy just
										// pasted.
										internalShape = internalShapes[1];
										internalShape.Left = (int)(internalSlideMaster.Width - pptShapeExtents.Width) / 2;
										internalShape.Top = (int)(internalSlideMaster.Height - pptShapeExtents.Height) / 2;
										internalShape.Width = (int)pptShapeExtents.Width;
										internalShape.Height = (int)pptShapeExtents.Height;
										// The name PowerPoint gives the pasted copy becomes the
										// item's name.
										itemName = internalShape.Name;
									}
									catch (Exception e)
									{
										e.Log(MethodBase.GetCurrentMethod());
									}
								}
							}
							catch (Exception e)
							{
								e.Log(MethodBase.GetCurrentMethod());
							}
						}, null);
						// Only shapes that were pasted and sized get an item and a command.
						if (internalShape != null)
						{
							sourceShapeIndex = shapeIndex;
							sourceSlideIndex = slideIndex;
							DelegateCommand command = new DelegateCommand(delegate(object p)
							{
								// shapeVM is assigned after this closure is created, but the
								// closure reads it when it runs, so it selects the finished item.
								base.Selection = shapeVM;
								if (this.SelectionOnly)
								{
									return;
								}
								if (wordComponent == null)
								{
									powerPointComponent.RentOfficeApplicationInstance<Application>(delegate(Application pptApp)
									{
										if (pptApp.Visible == MsoTriState.msoTrue)
										{
											Presentation activePresentation = pptApp.ActivePresentation;
											if (activePresentation != null)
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
													slide = ((slides.Count > 0) ? (pptApp.ActiveWindow.View.Slide as Slide) : null);
													if (slide != null)
													{
														shapes = slide.Shapes;
														presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
														sourceSlides = presentation.Slides;
														sourceSlide = sourceSlides[sourceSlideIndex];
														sourceShapes = sourceSlide.Shapes;
														sourceShape = sourceShapes[sourceShapeIndex];
														sourceShape.Copy();
														Thread.Sleep(_sleepInterval);
														shapes.PasteSpecial(PpPasteDataType.ppPasteEnhancedMetafile, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
													}
												}
												catch (Exception e)
												{
													e.Log(MethodBase.GetCurrentMethod());
												}
												finally
												{
													if (sourceSlides != null)
													{
														sourceSlides.Release();
													}
													if (sourceSlide != null)
													{
														sourceSlide.Release();
													}
													if (sourceShapes != null)
													{
														sourceShapes.Release();
													}
													if (sourceShape != null)
													{
														sourceShape.Release();
													}
													if (shapes != null)
													{
														shapes.Release();
													}
													if (slide != null)
													{
														slide.Release();
													}
													if (slides != null)
													{
														slides.Release();
													}
													activePresentation.Release();
													if (presentation != null)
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
								wordComponent.RentOfficeApplicationInstance<Word.Application>(delegate(Word.Application wordApp)
								{
									if (wordApp.Visible)
									{
										Word.Document activeDocument = wordApp.ActiveDocument;
										if (activeDocument != null)
										{
											Slides sourceSlides = null;
											Slide sourceSlide = null;
											Shapes sourceShapes = null;
											Shape sourceShape = null;
											wordComponent.RentOfficeApplicationInstance<Application>(delegate(Application pptApp)
											{
												try
												{
													if (activeDocument.ActiveWindow != null)
													{
														presentation = pptApp.Presentations.Open(fileSystemInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
														sourceSlides = presentation.Slides;
														sourceSlide = sourceSlides[sourceSlideIndex];
														sourceShapes = sourceSlide.Shapes;
														sourceShape = sourceShapes[sourceShapeIndex];
														sourceShape.Copy();
														Thread.Sleep(_sleepInterval);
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
													if (sourceSlides != null)
													{
														sourceSlides.Release();
													}
													if (sourceSlide != null)
													{
														sourceSlide.Release();
													}
													if (sourceShapes != null)
													{
														sourceShapes.Release();
													}
													if (sourceShape != null)
													{
														sourceShape.Release();
													}
													activeDocument.Release();
													if (presentation != null)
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
							// Passes the scratch slide, name, command, source indexes and
							// base.Items to AddItemViewModel; its result is the item this command
							// selects.
							shapeVM = SlideFileSystemViewModel.AddItemViewModel(internalSlide, base.FileSystemInfo, this.SynchronizationContext, itemName, command, base.Items, slideIndex, shapeIndex);
							this.SynchronizationContext.Send(delegate(object a)
							{
								// Removes the scratch copy so the next paste lands at index 1
								// again.
								internalShape.Delete();
							}, null);
							internalShape.Release();
							shape.Release();
						}
						shapeIndex++;
					}
					// Releases this slide's references before moving to the next slide.
					presentationShapes.Release();
					presentationSlide.Release();
					slideIndex++;
				}
				// Releases the scratch objects, then closes both presentations on the context
				// thread before releasing them.
				internalShapes.Release();
				internalSlides.Release();
				internalSlideMaster.Release();
				this.SynchronizationContext.Send(delegate(object a)
				{
					internalPresentation.Close();
				}, null);
				internalPresentation.Release();
				presentationSlides.Release();
				this.SynchronizationContext.Send(delegate(object a)
				{
					presentation.Close();
				}, null);
				presentation.Release();
				if (this.mediaCacheManager != null)
				{
					// Posted rather than sent, so writing the cache happens later. The next load
					// of this file can then take the deserialization path.
					this.SynchronizationContext.Post(delegate(object a) { this.mediaCacheManager.Serialize(base.FileSystemInfo, base.Items); }, null);
				}
			}
			// Every path that reaches here in-process stores the items reference under this file
			// and the current folder paths.
			if (!isRunningOutOfProcess)
			{
				ShapesInMemoryHolder.Instance.insertItems(fileSystemInfo, ref items, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ShapeFolderPath, PreferencesManager.Instance.Preferences.ShapeLibraryPreferences.ImageFolderPath);
			}
		}
	}
}
