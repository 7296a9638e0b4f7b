/*
 * Defines a FlyoutView subclass whose only behavior is loading its XAML-defined content.
 */
using System.Windows.Controls.Primitives;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Views.Flyouts
{
    public partial class VolumeFlyout : FlyoutView
    {
        public VolumeFlyout()
        {
            // Named elements declared in the XAML stay null until this runs.
            this.InitializeComponent();
        }
    }
}
