/*
 * Handles button clicks in this flyout by passing the clicked button's Tag, as a power command
 * selection, to the main view model for execution.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Views.Flyouts {
	/// <summary>
	/// Interaction logic for ShutdownFlyout.xaml
	/// </summary>
	public partial class ShutdownFlyout : FlyoutView {
		public ShutdownFlyout() {
			this.InitializeComponent();
		}

		private void OnShutdown( object sender, RoutedEventArgs e ) {
			var button = sender as Button;
			// Non-button senders are ignored; a Tag of another type reaches ExecutePowerCommand as
			// null, and a DataContext that is not MainViewModel makes the cast throw.
			if ( button != null ) ((ViewModels.MainViewModel)this.DataContext).ExecutePowerCommand( button.Tag as Common.Framework.Domain.SelectionItem<PelviNix.PowerCommandOption> );
		}
	}
}
