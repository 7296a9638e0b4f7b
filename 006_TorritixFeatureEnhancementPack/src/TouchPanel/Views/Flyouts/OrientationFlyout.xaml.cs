using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Views.Flyouts {
	/// <summary>
	/// Interaction logic for OrientationFlyout.xaml
	/// </summary>
	public partial class OrientationFlyout : FlyoutView {
		/// <summary>
		/// Creates the content grid and wires the header button to OnCollapse.
		/// </summary>
		public OrientationFlyout() {
			this.InitializeComponent();
		}
	}
}
