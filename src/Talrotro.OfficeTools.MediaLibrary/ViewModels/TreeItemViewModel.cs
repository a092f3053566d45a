/*
 * Models a checkbox tree node with a tri-state IsChecked. Setting true or false sets all
 * descendants, and a child's change recomputes its parent as true, false or null (mixed). Each
 * node hands its own PropertyChanged to its parent. The parent re-raises it through
 * ChildIsCheckedChanged and forwards it up to the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Talrotro.OfficeTools.Infrastructure.Common.Types;

namespace Talrotro.OfficeTools.MediaLibrary.ViewModels
{
    public class TreeItemViewModel : NotifyPropertyChangedBase
    {
        public TreeItemViewModel()
        {
        }
    }

    public class TreeItemViewModel<T> : TreeItemViewModel
    {
        private bool _settingProperty;

        public TreeItemViewModel()
        {
            // Every property change is reported, not only IsChecked, and this is how a recomputed
            // IsChecked travels further up.
            PropertyChanged += (s, e) =>
            {
                if (Parent == null) return;
                Parent.OnChildIsCheckedChanged(s, e);
            };
        }

        protected void OnChildIsCheckedChanged(object s, PropertyChangedEventArgs e)
        {
            // Bubble up event
            ChildIsCheckedChanged?.Invoke(s, e);

            if (Parent != null)
                Parent.OnChildIsCheckedChanged(s, e);

            // Only a direct child's IsChecked triggers a recompute, while deeper events are just
            // forwarded. Echoes from this node's own cascade are ignored.
            if (e.PropertyName != "IsChecked" || !Children.Contains(s as TreeItemViewModel<T>))
                return;
            if (_settingProperty)
                return;

            var count = Children.Where(child => child.IsChecked.HasValue && child.IsChecked.Value).Count();
            // Children true, false, false give count 1, which is neither 0 nor 3, so null. All
            // false give false and all true give true. False, null, false give null.
            var currentValue = count == 0 && Children.All(child => child.IsChecked.HasValue) ? false : count == Children.Count ? true : (bool?)null;

            if (_isChecked == currentValue)
                return;

            // The field is written directly so nothing cascades back down, and the raised change
            // makes this node's parent recompute in turn.
            _isChecked = currentValue;
            OnPropertyChanged("IsChecked");
        }

        public event PropertyChangedEventHandler ChildIsCheckedChanged;

        #region Properties

        public T Item
        {
            get { return _item; }
            set
            {
                _item = value;
                OnPropertyChanged();
            }
        }
        private T _item;

        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                if (_text == value)
                    return;
                _text = value;
                OnPropertyChanged();
            }
        }
        private string _text;

        public TreeItemViewModel<T> Parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value)
                    return;

                _parent = value;
                OnPropertyChanged();
            }
        }
        private TreeItemViewModel<T> _parent;

        /// <summary>
        /// Created on first access. Adding a node here does not set its Parent, and both links are
        /// needed for check state to flow both ways.
        /// </summary>
        public ICollection<TreeItemViewModel<T>> Children
        {
            get
            {
                if (_children == null)
                    _children = new ObservableCollection<TreeItemViewModel<T>>();

                return _children;
            }
        }
        private ICollection<TreeItemViewModel<T>> _children;


        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                    return;

                _isChecked = value;
                // The flag silences recomputes during the cascade. Only true or false cascade,
                // recursively through each child's setter, and null leaves the children unchanged.
                _settingProperty = true;

                // Set child checkbox state
                if (value != null)
                    foreach (var child in Children)
                        child.IsChecked = value;
                _settingProperty = false;

                OnPropertyChanged();
            }
        }
        private bool? _isChecked = false;

        public IEnumerable Self
        {
            get 
            {
                if (_self == null)
                {
                    // Created once, holding the string "Selections" and this node.
                    _self = new ObservableCollection<object> { "Selections", this };
                }

                return _self; 
            }
        }
        private ICollection<object> _self;
        #endregion
    }
}
