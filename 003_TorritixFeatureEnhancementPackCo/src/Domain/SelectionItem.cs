/*
 * Three view-model layers for one entry of a selection list: the base holds the image path and the
 * enabled and selected state, SelectionItem<T> adds the item the entry stands for, and
 * SelectionItem<T, V> adds one more value. Every setter stores its value and then raises
 * PropertyChanged under the property's name, even when the value did not change.
 */
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Domain
{
    /// <summary>
    /// An entry of a selection list with its image path and enabled and selected state.
    /// </summary>
    public class SelectionItem : ViewModel
    {
        private string _imageSource;
        private bool _isEnabled;
        private bool _isSelected;

        public string ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; RaisePropertyChanged(() => ImageSource); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged(() => IsEnabled); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged(() => IsSelected); }
        }
    }

    /// <summary>
    /// Derives from the non-generic entry, so code that only reads ImageSource, IsEnabled or
    /// IsSelected works on entries of any item type.
    /// </summary>
    public class SelectionItem<T> : SelectionItem
    {
        private T _item;

        public T Item
        {
            get { return _item; }
            set { _item = value; RaisePropertyChanged(() => Item); }
        }
    }

    /// <summary>
    /// An entry of this type carries Item, Value and the three states of its base.
    /// </summary>
    public class SelectionItem<T, V> : SelectionItem<T>
    {
        private V _value;

        public V Value
        {
            get { return _value; }
            set { _value = value; RaisePropertyChanged(() => Value); }
        }
    }
}
