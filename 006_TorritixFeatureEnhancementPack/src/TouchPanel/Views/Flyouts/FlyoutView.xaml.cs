/*
 * A base UserControl for flyouts, whose shared OnCollapse handler raises Collapse with empty
 * arguments whenever any listener is attached.
 */
namespace Torritix.FeatureEnhancementPack.TouchPanel.Views.Flyouts
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class FlyoutView : UserControl
    {
        public event EventHandler Collapse;

        protected void OnCollapse(object sender, RoutedEventArgs e)
        {
            if (this.Collapse != null)
            {
                this.Collapse(this, EventArgs.Empty);
            }
        }
    }
}
