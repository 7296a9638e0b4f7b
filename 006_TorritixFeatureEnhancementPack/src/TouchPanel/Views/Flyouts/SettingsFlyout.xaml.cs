using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Views.Flyouts {
	/// <summary>
	/// Interaction logic for SettingsFlyout.xaml
	/// </summary>
	public partial class SettingsFlyout : FlyoutView {
		/// <summary>
		/// Creates the content grid and wires the header button to OnCollapse.
		/// </summary>
		public SettingsFlyout() {
			this.InitializeComponent();
		}
	}
}
