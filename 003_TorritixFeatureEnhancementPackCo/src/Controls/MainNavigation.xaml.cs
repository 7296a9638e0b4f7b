using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Interaction logic for MainNavigation.xaml
    /// </summary>
    public partial class MainNavigation : UserControl
    {
        /// <summary>
        /// Event raised when any button on the navigation bar is clicked.
        /// </summary>
        public event NavigationButtonClickedEventHandler NavigationButtonClicked;

        /// <summary>
        /// Delegate for when navigation button is clicked
        /// </summary>
        /// <param name="sender">Object that initiated the click event</param>
        /// <param name="index">Index of the button in the navigation stackpanel</param>
        public delegate void NavigationButtonClickedEventHandler(object sender, int index);

        /// <summary>
        /// Current X location of the selection box
        /// </summary>
        private double currentSelectionX = 0;

        /// <summary>
        /// Current button that is selected
        /// </summary>
        private Button currentSelection = null;

        /// <summary>
        /// Gets the flip button used to toggle between the basic and advanced views.
        /// </summary>
        public ViewFlipButton FlipButton { get { return flipButton; } }

        /// <summary>
        /// Gets or sets the visibility of the flip button.
        /// </summary>
        public System.Windows.Visibility FlipButtonVisibility
        {
            get { return (System.Windows.Visibility)GetValue(FlipButtonVisibilityProperty); }
            set { SetValue(FlipButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Get or set the text displayed inside the "AdvancedView" checkbox.
        /// </summary>
        public string AdvancedLabelText
        {
            // The label texts are stored on the flip button itself, so this property has no
            // dependency property of its own on this control.
            get { return (string)flipButton.GetValue(ViewFlipButton.AdvancedLabelTextProperty); }
            set { flipButton.SetValue(ViewFlipButton.AdvancedLabelTextProperty, value); }
        }

        /// <summary>
        /// Get or set the text displayed inside the "Home" checkbox.
        /// </summary>
        public string HomeLabelText
        {
            get { return (string)flipButton.GetValue(ViewFlipButton.HomeLabelTextProperty); }
            set { flipButton.SetValue(ViewFlipButton.HomeLabelTextProperty, value); }
        }

        /// <summary>
        /// Get or set the version text displayed on the navigation bar.
        /// </summary>
        public string VersionText {
            get { return (string)GetValue(VersionTextProperty); }
            set { SetValue(VersionTextProperty, value); }
        }

        /// <summary>
        /// Dependency property for toggling the visibility of the flip (advanced) button.
        /// </summary>
        public static readonly DependencyProperty FlipButtonVisibilityProperty =
            DependencyProperty.Register("FlipButtonVisibility", typeof(System.Windows.Visibility), typeof(MainNavigation),
            new FrameworkPropertyMetadata(System.Windows.Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Constructor for MainNavigation UserControl
        /// </summary>
        public MainNavigation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public function for adding navigation buttons to the navigation panel.
        /// </summary>
        /// <param name="name">Text displayed on the navigation button</param>
        public void AddNavigationItem(string name, bool isSelected)
        {
            Button newButton = new Button();
            // Each button takes the shared NavigationButton style from the control's resources; a
            // missing key yields a null style rather than an exception.
            newButton.Style = FindResource("NavigationButton") as Style;
            newButton.Content = name;
            newButton.Click += new RoutedEventHandler(button_Click);

            navigation.Children.Add(newButton);

            if (isSelected)
            {
                // The first selected button only becomes the current selection without animating,
                // because ChangeSelectionIndex needs an existing selection to measure from; a
                // later selected button slides the bar from the earlier one.
                if (currentSelection == null)
                {
                    currentSelection = newButton;
                    currentSelection.Tag = "Active";
                }
                else
                    ChangeSelectionIndex(newButton);
            }
        }

        /// <summary>
        /// Provides updates when any button is clicked on the navigation bar
        /// </summary>
        /// <param name="sender">Object that raised the click event</param>
        /// <param name="e">RoutedEventArgs for click event</param>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The selection moves before subscribers are notified, so handlers already see the
            // clicked button marked active.
            ChangeSelectionIndex(button);

            if (NavigationButtonClicked != null)
            {
                // The reported index is the button's position among the panel's children, which
                // matches the order in which AddNavigationItem was called.
                NavigationButtonClicked(this, navigation.Children.IndexOf(button));
            }
        }

        /// <summary>
        /// Helper function that prepares the animation where the red bar glides under the button to represent
        /// that it is selected.
        /// </summary>
        /// <param name="button"></param>
        private void ChangeSelectionIndex(Button button)
        {
            // Selecting the button that is already current leaves the storyboard targets, the
            // tracked X position and the Tag markers unchanged.
            if (button == currentSelection)
                return;

            // With no selection yet there is nothing to slide from, so the button is only marked.
            if (currentSelection == null)
            {
                currentSelection = button;
                currentSelection.Tag = "Active";
                return;
            }

            // Compute the difference in location of the red bar compared to the target button.
            Matrix m = ((currentSelection.TransformToVisual(button) as Transform).Value);

            //The navigation panel can be scrolled in so the position of the red bar will depend upon the scroll
            //position.  Get how far it is scrolled.
            double adjustedScrollOffset = m.OffsetX * -1;

            //Get the animation that slides the red bar under the button.
            Storyboard sb = this.FindResource("slideSelection") as Storyboard;

            //Attach the current offset and the distance needed to move to the storyboard.
            DoubleAnimation positionAnimation = sb.Children[0] as DoubleAnimation;
            // The first animation's target is the running X position plus the horizontal distance
            // between the old and new buttons; moving from X 0 to a button 120 units to the right
            // sets To to 120.
            positionAnimation.To = currentSelectionX + adjustedScrollOffset;
            DoubleAnimation widthAnimation = sb.Children[1] as DoubleAnimation;
            // The second animation's target is the new button's rendered width, so the bar takes
            // the width of the button it lands under.
            widthAnimation.To = button.ActualWidth;

            // The X position is kept as a running total so the next move is measured from where
            // the bar was sent, not from the panel origin.
            currentSelectionX = currentSelectionX + adjustedScrollOffset;

            // Only one button carries the "Active" tag at a time: the old button's tag is cleared
            // before the new button is marked.
            currentSelection.Tag = null;
            currentSelection = button;
            currentSelection.Tag = "Active";
        }

        /// <summary>
        /// Until a value is set, the version text shows "v ?.?".
        /// </summary>
        public static readonly DependencyProperty VersionTextProperty =
    DependencyProperty.Register("VersionText", typeof(string), typeof(MainNavigation),
    new FrameworkPropertyMetadata("v ?.?", FrameworkPropertyMetadataOptions.AffectsRender));

    }
}
