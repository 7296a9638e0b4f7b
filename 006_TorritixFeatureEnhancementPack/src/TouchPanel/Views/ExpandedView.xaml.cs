/*
 * Code-behind for a panel of toggle buttons that open and close flyouts through Expand and
 * Collapse storyboards, looked up as resources by each button's Tag. While IsExpanded is false,
 * the toggle and collapse handlers do nothing. When a button is checked, any other open flyout is
 * collapsed at double speed and the new expand storyboard is delayed by 0.1 seconds. The
 * ...Completed handlers uncheck the matching button. View-model property changes, hooked up on
 * each DataContext change, replay highlight storyboards, and Collapse and StartDrag are raised to
 * outside listeners.
 */
namespace Torritix.FeatureEnhancementPack.TouchPanel.Views
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using Common.Framework.Domain;
    using ViewModels;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class ExpandedView
    {
        /// <summary>
        /// Defaults to "v ?.?" until the constructor overwrites it, and AffectsRender makes any
        /// change re-render the control.
        /// </summary>
        public static readonly DependencyProperty VersionTextProperty =
                    DependencyProperty.Register(
                    "VersionText",
                    typeof(string),
                    typeof(ExpandedView),
                    new FrameworkPropertyMetadata("v ?.?", FrameworkPropertyMetadataOptions.AffectsRender));

        public ExpandedView()
        {
            this.InitializeComponent();
            this.IsExpanded = false;
            // Handlers are registered on every DataContext change because each registration
            // captures the MainViewModel instance current at that moment.
            this.DataContextChanged += this.ExpandedView_DataContextChanged;
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            this.VersionText = string.Format("v {0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }

        public event EventHandler Collapse;

        public event EventHandler StartDrag;

        /// <summary>
        /// This is a plain CLR property with no change notification, and it gates every toggle and
        /// collapse handler below.
        /// </summary>
        public bool IsExpanded { get; set; }

        public string VersionText
        {
            get
            {
                return (string)GetValue(VersionTextProperty);
            }

            set
            {
                SetValue(VersionTextProperty, value);
            }
        }

        private void ExpandedView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var mainViewModel = this.DataContext as MainViewModel;
            var changeRegistration  = 
                new PropertyChangedHandler<MainViewModel>(mainViewModel);
            changeRegistration.RegisterHandler(() => mainViewModel.SelectedInputItem, this.SelectedInputChanged);
            changeRegistration.RegisterHandler(() => mainViewModel.BrightnessValue, this.BrightnessChanged);
            // Volume level and mute both map to VolumeChanged, so a change to either one replays
            // the volume highlight.
            changeRegistration.RegisterHandler(() => mainViewModel.VolumeValue, this.VolumeChanged);
            changeRegistration.RegisterHandler(() => mainViewModel.IsVolumeMuted, this.VolumeChanged);
            changeRegistration.RegisterHandler(() => mainViewModel.SelectedOrientationItem, this.SelectedOrientationChanged);
        }

        /// <summary>
        /// Each of these four handlers ignores its argument and replays one highlight storyboard by
        /// key, and FindResource throws if the key is absent.
        /// </summary>
        private void VolumeChanged(MainViewModel obj)
        {
        this.BeginStoryboard((Storyboard)FindResource("VolumeSelectionHighlight"));
        }

        private void SelectedOrientationChanged(MainViewModel obj)
        {
        this.BeginStoryboard((Storyboard)FindResource("OrientationSelectionHighlight"));
        }

        private void SelectedInputChanged(MainViewModel obj)
        {
            this.BeginStoryboard((Storyboard)FindResource("InputSelectionHighlight"));
        }

        private void BrightnessChanged(MainViewModel obj)
        {
            this.BeginStoryboard((Storyboard)FindResource("BrightnessSelectionHighlight"));
        }

        /// <summary>
        /// The button's Tag names the flyout, so a Tag of "Volume" selects the "ExpandVolume" or
        /// "CollapseVolume" storyboard.
        /// </summary>
        private void OnToggleFlyout(object sender, RoutedEventArgs routedEventArgs)
        {
            var clickedButton = sender as ToggleButton;
            
            if (!this.IsExpanded)
            {
                return;
            }

            // A false IsChecked here means this button's own flyout is being closed, so its
            // collapse plays at normal speed.
            if (!clickedButton.IsChecked.Value)
            {
                this.RunStoryboard("Collapse" + clickedButton.Tag, 1);
                return;
            }

            // The returned delay is either zero, or 0.1 s when another flyout had to be collapsed
            // first.
            var beginTime = this.CollapseOpenFlyout(clickedButton);

            var storyboard = (Storyboard)FindResource("Expand" + clickedButton.Tag);
            // BeginTime is reassigned on every expand because the shared resource storyboard keeps
            // whatever value was last set on it.
            storyboard.BeginTime = beginTime;
            BeginStoryboard(storyboard);
        }

        /// <summary>
        /// The buttons are checked in a fixed order and only the last checked one other than
        /// clickedButton is kept, so at most one collapse runs. For example, with Volume open and
        /// Input clicked, CollapseVolume runs at SpeedRatio 2 and 0.1 s is returned.
        /// </summary>
        public TimeSpan CollapseOpenFlyout(ToggleButton clickedButton)
        {
            var beginTime = TimeSpan.Zero;
            string collapseFlyoutStoryboard = null;

            if (clickedButton != this.InputButton && this.InputButton.IsChecked.Value)
            {
                collapseFlyoutStoryboard = "CollapseInput";
            }

            if (clickedButton != this.BrightnessButton && this.BrightnessButton.IsChecked.Value)
            {
                collapseFlyoutStoryboard = "CollapseBrightness";
            }

            if (clickedButton != this.VolumeButton && this.VolumeButton.IsChecked.Value)
            {
                collapseFlyoutStoryboard = "CollapseVolume";
            }

            if (clickedButton != this.OrientationButton && this.OrientationButton.IsChecked.Value)
            {
                collapseFlyoutStoryboard = "CollapseOrientation";
            }

            if (clickedButton != this.ShutdownButton && this.ShutdownButton.IsChecked.Value)
            {
                collapseFlyoutStoryboard = "CollapseShutdown";
            }
            
            if (clickedButton != this.SettingsButton && this.SettingsButton.IsChecked.Value)
            {
                collapseFlyoutStoryboard = "CollapseSettings";
            }

            if (clickedButton != this.NetworkButton && this.NetworkButton.IsChecked.Value)
            {
                collapseFlyoutStoryboard = "CollapseNetwork";
            }

            if (collapseFlyoutStoryboard != null)
            {
                // The outgoing collapse runs at double speed while the caller delays the incoming
                // expand by 0.1 s.
                this.RunStoryboard(collapseFlyoutStoryboard, 2);
                beginTime = TimeSpan.FromSeconds(0.1);
            }

            return beginTime;
        }

        /// <summary>
        /// Each OnCollapse... handler follows the same pattern: it is ignored while the panel is
        /// not expanded, otherwise it plays the named collapse at normal speed.
        /// </summary>
        private void OnCollapseInput(object sender, EventArgs e)
        {
            if (!this.IsExpanded)
            {
                return;
            }

            this.RunStoryboard("CollapseInput", 1);
        }

        /// <summary>
        /// SpeedRatio is written onto the shared resource, so it keeps the last value (1 or 2)
        /// until the next run sets it.
        /// </summary>
        private void RunStoryboard(string storyboardName, double speedRatio)
        {
            var storyboard = (Storyboard)FindResource(storyboardName);
            storyboard.SpeedRatio = speedRatio;
            BeginStoryboard(storyboard);
        }

        /// <summary>
        /// IsChecked stays true until the collapse ends, so during the animation CollapseOpenFlyout
        /// still counts this flyout as open.
        /// </summary>
        private void OnCollapseInputCompleted(object sender, EventArgs e)
        {
            this.InputButton.IsChecked = false;
        }

        private void OnCollapseBrightness(object sender, EventArgs e)
        {
            if (!this.IsExpanded)
            {
                return;
            }

            this.RunStoryboard("CollapseBrightness", 1);
        }

        private void OnCollapseBrightnessCompleted(object sender, EventArgs e)
        {
            this.BrightnessButton.IsChecked = false;
        }

        /// <summary>
        /// Only notifies listeners, and this view itself leaves IsExpanded unchanged.
        /// </summary>
        private void OnCollapse(object sender, RoutedEventArgs e)
        {
            if (this.Collapse != null)
            {
                this.Collapse(this, EventArgs.Empty);
            }
        }

        private void OnCollapseVolume(object sender, EventArgs e)
        {
            if (!this.IsExpanded)
            {
                return;
            }

            this.RunStoryboard("CollapseVolume", 1);
        }

        private void OnCollapseVolumeCompleted(object sender, EventArgs e)
        {
            this.VolumeButton.IsChecked = false;
        }

        private void OnCollapseOrientation(object sender, EventArgs e)
        {
            if (!this.IsExpanded)
            {
                return;
            }

            this.RunStoryboard("CollapseOrientation", 1);
        }

        private void OnCollapseOrientationCompleted(object sender, EventArgs e)
        {
            this.OrientationButton.IsChecked = false;
        }

        private void OnCollapseShutdown(object sender, EventArgs e)
        {
            if (!this.IsExpanded)
            {
                return;
            }

            this.RunStoryboard("CollapseShutdown", 1);
        }

        private void OnCollapseShutdownCompleted(object sender, EventArgs e)
        {
            this.ShutdownButton.IsChecked = false;
        }

        private void OnCollapseSettings(object sender, EventArgs e)
        {
            if (!this.IsExpanded)
            {
                return;
            }

            this.RunStoryboard("CollapseSettings", 1);
        }

        private void OnCollapseSettingsCompleted(object sender, EventArgs e)
        {
            this.SettingsButton.IsChecked = false;
        }

        private void OnCollapseNetwork(object sender, EventArgs e)
        {
            if (!this.IsExpanded)
            {
                return;
            }

            this.RunStoryboard("CollapseNetwork", 1);
        }

        private void OnCollapseNetworkCompleted(object sender, EventArgs e)
        {
            this.NetworkButton.IsChecked = false;
        }

        /// <summary>
        /// Forwards the mouse press as StartDrag with EventArgs.Empty, so no mouse details reach
        /// the listeners.
        /// </summary>
        private void OnStartDrag(object sender, MouseButtonEventArgs e)
        {
            if (this.StartDrag != null)
            {
                this.StartDrag(this, EventArgs.Empty);
            }
        }
    }
}
