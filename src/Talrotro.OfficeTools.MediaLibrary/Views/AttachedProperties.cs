/*
 * Attached properties for the library views. HideExpanderArrow collapses or restores the first
 * grid column inside an Expander's toggle button, waiting for the Expander to load when needed.
 * GetVisualChild is the depth-first search used to reach those template parts.
 */
namespace Talrotro.OfficeTools.MediaLibrary.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public static class AttachedProperties
    {
        #region CloseOnLostFocus

        public static readonly DependencyProperty CloseOnLostFocusProperty =
                        DependencyProperty.RegisterAttached("CloseOnLostFocus", typeof(bool), typeof(AttachedProperties),
                        new PropertyMetadata
                        {
                            PropertyChangedCallback = CloseOnLostFocusPropertyChanged
                        });

        private static void CloseOnLostFocusPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs eventArgs)
        {
        }
        #endregion CloseOnLostFocus

        #region HideExpanderArrow

        /// <summary>
        /// Defaults to false, so the arrow stays visible unless the property is set.
        /// </summary>
        public static readonly DependencyProperty HideExpanderArrowProperty =
            DependencyProperty.RegisterAttached("HideExpanderArrow", typeof(bool), typeof(AttachedProperties),
            new UIPropertyMetadata(false, OnHideExpanderArrowChanged));

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        public static bool GetHideExpanderArrow(DependencyObject obj)
        {
            return (bool)obj.GetValue(HideExpanderArrowProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        public static void SetHideExpanderArrow(DependencyObject obj, bool value)
        {
            obj.SetValue(HideExpanderArrowProperty, value);
        }

        private static void OnHideExpanderArrowChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // The cast assumes the property is only set on an Expander; any other element throws
            // here.
            Expander expander = (Expander)o;
            // The template parts are searched through the visual tree, so an Expander that is not
            // yet loaded is handled later from its Loaded event.
            if (expander.IsLoaded)
            {
                UpdateExpanderArrow(expander, !(bool)e.NewValue);
            }
            else
            {
                // The handler stays attached and applies the value captured at this change each
                // time Loaded fires.
                expander.Loaded += ((x, y) => UpdateExpanderArrow(expander, !(bool)e.NewValue));
            }
        }

        /// <summary>
        /// Relies on the toggle's template holding a Border whose Child is a Grid; otherwise this
        /// throws. True sets the first column to Auto, and false sets it to 0 px.
        /// </summary>
        private static void UpdateExpanderArrow(Expander expander, bool visible)
        {
            var toggle = GetVisualChild<ToggleButton>(expander);
            var border = GetVisualChild<Border>(toggle);
            var grid = (Grid)border.Child;
            grid.ColumnDefinitions[0].Width = visible ? GridLength.Auto : new GridLength(0, GridUnitType.Pixel);
        }

        /// <summary>
        /// Pre-order depth-first search that returns obj itself when it is a T; otherwise it
        /// returns the first match in child order. Null input, or no match anywhere below, gives
        /// null.
        /// </summary>
        public static T GetVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }

            if (typeof(T).IsInstanceOfType(obj))
            {
                return (T)obj;
            }

            int childCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childCount; i++)
            {
                T child = GetVisualChild<T>(VisualTreeHelper.GetChild(obj, i));
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }
        #endregion HideExpanderArrow
    }
}
