/*
 * Header bar control that turns its button clicks and drag start into plain events for a host to
 * handle: close, minimize, help and drag. It does no window work itself. Each handler raises its
 * event with this control as sender and EventArgs.Empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torritix.FeatureEnhancementPack.SmartSettings.Views
{
    /// <summary>
    /// Interaction logic for Header.xaml
    /// </summary>
    public partial class Header : UserControl
    {
        #region events

        /// <summary>
        /// Subscribers receive the Header as sender and no event data.
        /// </summary>
        public event EventHandler Close;
        public event EventHandler Minimize;
        public event EventHandler Help;
        public event EventHandler Drag;

        #endregion

        #region c'tors

        public Header()
        {
            InitializeComponent();
        }

        #endregion

        #region event handling

        private void OnDragStart(object sender, MouseButtonEventArgs e)
        {
            // The null check skips raising when no handler is attached; invoking a null delegate
            // would throw.
            if (Drag != null)
                Drag(this, EventArgs.Empty);
        }

        private void minimize_Click(object sender, RoutedEventArgs e)
        {
            if (Minimize != null)
                Minimize(this, EventArgs.Empty);
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            if (Close != null)
                Close(this, EventArgs.Empty);
        }

        private void help_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Help != null)
                Help(this, EventArgs.Empty);
        }

        #endregion
    }
}
