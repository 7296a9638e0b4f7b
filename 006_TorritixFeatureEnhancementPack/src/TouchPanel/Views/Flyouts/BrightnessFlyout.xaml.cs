using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Views.Flyouts {
	/// <summary>
	/// Interaction logic for BrightnessFlyout.xaml
	/// </summary>
	public partial class BrightnessFlyout : FlyoutView {
		/// <summary>
		/// Creates the content grid and wires the header button to OnCollapse.
		/// </summary>
		public BrightnessFlyout() {
			this.InitializeComponent();
		}
	}
}
