using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    /// <summary>
    /// One row of a HotkeyListView: the Fn key, the hotkey's key and its action text, with Edit and
    /// Delete buttons whose Tag is this item. The buttons show only while IsEditable is true.
    /// </summary>
    public partial class HotkeyListViewItem : UserControl
    {
        public static readonly DependencyProperty HotkeyProperty = DependencyProperty.Register("Hotkey", typeof(Hotkey),
            typeof(HotkeyListViewItem));
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool),
            typeof(HotkeyListViewItem), new UIPropertyMetadata(true));

        public HotkeyListViewItem()
        {
            InitializeComponent();
        }

        public Hotkey Hotkey
        {
            get { return (Hotkey)GetValue(HotkeyListViewItem.HotkeyProperty); }
            set { this.SetValue(HotkeyListViewItem.HotkeyProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(HotkeyListViewItem.IsEditableProperty); }
            set { this.SetValue(HotkeyListViewItem.IsEditableProperty, value); }
        }
    }
}
