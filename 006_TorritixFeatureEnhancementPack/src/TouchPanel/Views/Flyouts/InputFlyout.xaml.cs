using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Views.Flyouts {
	/// <summary>
	/// Interaction logic for InputFlyout.xaml
	/// </summary>
	public partial class InputFlyout : FlyoutView {
		/// <summary>
		/// Creates the content grid and wires the header button to OnCollapse.
		/// </summary>
		public InputFlyout() {
			this.InitializeComponent();
		}
	}
}
