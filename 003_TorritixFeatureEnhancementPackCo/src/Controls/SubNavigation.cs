using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Bar of the advanced view's page buttons; the active one carries the Tag "Active".
    /// </summary>
    public class SubNavigation : StackPanel
    {
        /// <summary>
        /// Delegate for when a page button is clicked
        /// </summary>
        /// <param name="section">The bar's Tag</param>
        /// <param name="item">Name of the clicked button</param>
        /// <param name="isTranslateLeft">True when the clicked button lies right of the active one</param>
        public delegate void NavigationItemSelectedEventHandler(object sender, string section, string item, bool isTranslateLeft);

        public event NavigationItemSelectedEventHandler NavigationItemSelected;

        public SubNavigation()
        {
            Orientation = Orientation.Horizontal;
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(item_Click));
        }

        /// <summary>
        /// Marks the button with the given name as the active one.
        /// </summary>
        public void MakeActive(string name)
        {
            foreach (FrameworkElement item in Children)
            {
                item.Tag = item.Name == name ? "Active" : null;
            }
        }

        private void item_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement item = e.OriginalSource as FrameworkElement;
            int active = 0;
            while (active < Children.Count && !"Active".Equals(((FrameworkElement)Children[active]).Tag))
                active++;

            if (NavigationItemSelected != null)
            {
                NavigationItemSelected(this, Tag as string, item.Name, Children.IndexOf(item) > active);
            }
        }
    }
}
