using System;
using System.Windows.Input;
using Talrotro.OfficeTools.Infrastructure.Common.Types;

namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    /// <summary>
    /// Written by MediaCacheManager. Only the name, the two stream fields and the two indexes are
    /// stored. Image, PreviewImage, Command and IsSelected come back as defaults and must be
    /// rebuilt after reading. The cache's binder admits only MemoryStream for the stream fields.
    /// </summary>
    [Serializable]
    public class ItemViewModel : NotifyPropertyChangedBase
    {
        public ItemViewModel()
        {
            
        }

        // Name of this file system item.
        private string _name;

        // Preview image of this file system item (only png/jpg/gif).
        [NonSerialized]
        private object _image;

        // Preview image of this file system item (only png/jpg/gif).
        private object _imageStream;

        // Click command of the file system item (only png/jpg/gif).
        [NonSerialized]
        private ICommand _command;

        // Preview image of this file system item (only png/jpg/gif).
        [NonSerialized]
        private object _previewImage;

        // Preview image of this file system item (only png/jpg/gif).
        private object _previewImageStream;

        // Whether or not this file system item is selected.
        [NonSerialized]
        private bool _isSelected;

        // Gets the name of this item.
        public string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                // Skip if we already have the name.
                if (this._name == value)
                {
                    return;
                }

                // Assign the name.
                this._name = value;

                // Raise the property changed event.
                this.OnPropertyChanged("Name");
            }
        }

        // Gets the item preview image of this file system item (only png/jpg/gif).
        public object Image
        {
            get
            {
                return this._image;
            }

            // On these object-typed fields == compares references, so a different but equal bitmap
            // still raises a change.
            set
            {
                // Skip if we already have the item.
                if (this._image == value)
                {
                    return;
                }

                // Assign the item.
                this._image = value;

                // Raise the property changed event.
                this.OnPropertyChanged("Image");
            }
        }

        // Gets the item preview image of this file system item (only png/jpg/gif).
        public object ImageStream
        {
            get
            {
                return this._imageStream;
            }

            // No change event is raised for either stream property.
            set
            {
                // Skip if we already have the item.
                if (this._imageStream == value)
                {
                    return;
                }

                // Assign the item.
                this._imageStream = value;
            }
        }

        // Gets the command assigned to this item.
        public ICommand Command
        {
            get
            {
                return this._command;
            }

            set
            {
                // Skip if we already have the command.
                if (ReferenceEquals(this._command, value))
                {
                    return;
                }

                // Assign the command.
                this._command = value;

                // Raise the property changed event.
                this.OnPropertyChanged("Command");
            }
        }

        // Gets the large preview image.
        public object PreviewImage
        {
            get
            {
                return this._previewImage;
            }

            set
            {
                // Skip if we already have the preview image.
                if (this._previewImage == value)
                {
                    return;
                }

                // Assign the preview image.
                this._previewImage = value;

                // Raise the property changed event.
                this.OnPropertyChanged("PreviewImage");
            }
        }

        // Gets the large preview image.
        public object PreviewImageStream
        {
            get
            {
                return this._previewImageStream;
            }

            set
            {
                // Skip if we already have the preview image.
                if (this._previewImageStream == value)
                {
                    return;
                }

                // Assign the preview image.
                this._previewImageStream = value;
            }
        }

        // Gets whether or not this item is selected.
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                // Skip if we already have selected.
                if (this._isSelected == value)
                {
                    return;
                }

                // Assign the selection state.
                this._isSelected = value;

                // Raise the property changed event.
                this.OnPropertyChanged("IsSelected");
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Both indexes are serialized with the item and default to 0.
        /// </summary>
        public int SlideIndex { get => _slideIndex; set => _slideIndex = value; }

        public int ShapeIndex { get => _shapeIndex; set => _shapeIndex = value; }

        private int _slideIndex;
        private int _shapeIndex;
    }
}
