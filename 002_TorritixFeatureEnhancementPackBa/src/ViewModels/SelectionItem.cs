/*
 * Bindable holders for an item and an optional value, whose setters raise change notification; the
 * abstract non-generic base gives all variants one common type.
 */
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.ViewModels
{
    public abstract class SelectionItem : ViewModel
    {
    }

    public class SelectionItem<I> : SelectionItem
    {
        protected I _item;
        public I Item
        {
            get { return _item; }
            set { _item = value; RaisePropertyChanged(() => Item); }
        }
    }

    public class SelectionItem<I,V> : SelectionItem<I>
    {
        protected V _value;
        public V Value
        {
            get { return _value; }
            set { _value = value; RaisePropertyChanged(() => Value); }
        }
    }
}
