/*
 * Shows hotkeys as rows in the ListItems grid, with the Items collection as the source the grid
 * follows. Every change to Items goes through List_CollectionChanged: an add appends one grid row
 * per item, while a remove or reset rebuilds every row from Items in order. Edit and delete button
 * clicks are re-raised as OnEditClick and OnDeleteClick, passing the item stored in the button's
 * Tag. IsEditable is copied to new items and pushed to existing ones whenever it changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Torritix.FeatureEnhancementPack.HotkeySettings.Properties;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    public partial class HotkeyListView : UserControl
    {
        private ObservableCollection<HotkeyListViewItem> _items = new ObservableCollection<HotkeyListViewItem>();

        public HotkeyListView()
        {
            InitializeComponent();
            // Subscribed here so changes made directly on Items, not only through Add and Remove,
            // also update the grid.
            this.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(List_CollectionChanged);
        }

        /// <summary>
        /// Defaults to true; the callback updates items that already exist.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), 
            typeof(HotkeyListView), new UIPropertyMetadata(true, new PropertyChangedCallback(IsEditableChanged)));

        public event OnEditClickedEvent OnEditClick;

        public event OnDeleteClickedEvent OnDeleteClick;

        public bool IsEditable
        {
            get { return (bool)GetValue(HotkeyListView.IsEditableProperty); }
            set { this.SetValue(HotkeyListView.IsEditableProperty, value); }
        }

        public ObservableCollection<HotkeyListViewItem> Items
        {
            get { return _items; }
        }

        public HotkeyListViewItem Add(Hotkey hotkey)
        {
            // The item takes the list's current IsEditable; later changes arrive through
            // IsEditableChanged.
            HotkeyListViewItem item = new HotkeyListViewItem { Hotkey = hotkey };
            item.IsEditable = IsEditable;
            this._items.Add(item);
            return item;
        }

        public void Remove(Hotkey hotkey)
        {
            HotkeyListViewItem itemToRemove = null;
            foreach (HotkeyListViewItem item in this._items)
            {
                // Compares keys with ordinal string equality and stops at the first match, so at
                // most one item is removed, and an unknown key changes nothing.
                if (item.Hotkey.Key == hotkey.Key)
                {
                    itemToRemove = item;
                    break;
                }
            }

            if (itemToRemove != null)
            {
                this._items.Remove(itemToRemove);
            }
        }

        /// <summary>
        /// Replace and Move actions fall through both branches and leave the grid unchanged.
        /// </summary>
        private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (HotkeyListViewItem item in e.NewItems)
                {
                    this.ListItems.RowDefinitions.Add(new RowDefinition());
                    int last = this.ListItems.RowDefinitions.Count - 1;
                    Grid.SetRow(item, last);
                    // Handlers are attached only in this branch; the rebuild below reuses the same
                    // item objects, which keep them.
                    item.ButtonEdit.Click += new RoutedEventHandler(EditButtonClick);
                    item.ButtonDelete.Click += new RoutedEventHandler(DeleteButtonClick);
                    this.ListItems.Children.Add(item);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A full rebuild keeps row indexes contiguous. Removing the middle of three items
                // leaves two rows, and the former third item moves to row 1.
                this.ListItems.Children.Clear();
                this.ListItems.RowDefinitions.Clear();

                foreach (HotkeyListViewItem item in this._items)
                {
                    this.ListItems.RowDefinitions.Add(new RowDefinition());
                    int last = this.ListItems.RowDefinitions.Count - 1;
                    Grid.SetRow(item, last);
                    this.ListItems.Children.Add(item);
                }
            }
        }

        private void EditButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                // Nothing is raised when there is no subscriber; an item is taken only from the
                // Tag, and a Tag of any other type gives subscribers null.
                if (this.OnEditClick != null)
                {
                    HotkeyListViewItem item = button.Tag as HotkeyListViewItem;
                    this.OnEditClick(item);
                }
            }
        }

        private void DeleteButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                if (this.OnDeleteClick != null)
                {
                    HotkeyListViewItem item = button.Tag as HotkeyListViewItem;
                    this.OnDeleteClick(item);
                }
            }
        }

        private static void IsEditableChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
        {
            HotkeyListView hotkeyListView = (HotkeyListView)instance;
            // Converts the boxed new value and applies it to every current item.
            bool value = Convert.ToBoolean(args.NewValue);

            foreach (HotkeyListViewItem item in hotkeyListView.Items)
            {
                item.IsEditable = value;
            }
        }
    }
}
