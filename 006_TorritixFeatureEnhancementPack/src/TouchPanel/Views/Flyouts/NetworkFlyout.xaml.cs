using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Views.Flyouts {
	/// <summary>
	/// Interaction logic for NetworkFlyout.xaml
	/// </summary>
	public partial class NetworkFlyout : FlyoutView {
		/// <summary>
		/// Creates the content grid and wires the header button to OnCollapse.
		/// </summary>
		public NetworkFlyout() {
			this.InitializeComponent();
		}
	}
}
