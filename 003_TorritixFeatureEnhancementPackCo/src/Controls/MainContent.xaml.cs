using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Torritix.FeatureEnhancementPack.Common.Framework.Utility;
using System.Windows.Media.Animation;
using Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Interaction logic for MainContent.xaml
    /// </summary>
    public partial class MainContent : UserControl
    {
        #region GlobakVars

        /// <summary>
        /// Starts true, so ToggleAdvanced(true, …) does nothing until the view has been switched to
        /// standard at least once.
        /// </summary>
        private bool isAdvanced = true;
        /// <summary>
        /// Main transition while switching between standard & advanced views
        /// </summary>
        private RotateTransition rotateTransition = null;

        /// <summary>
        /// Standard view, this frame frame contains all feature pages in standard view
        /// </summary>
        private ContentFrame standardView = null;

        /// <summary>
        /// Advanced view, this frame frame contains all feature pages in advanced view
        /// </summary>
        private ContentFrame advancedView = null;

        private VisualTreePerfHelper pageLoader = null;

        #endregion

        #region Construction

        public MainContent()
        {
            InitializeComponent();

            // FindResource throws if the key is absent from the resources.
            rotateTransition = this.FindResource("rotateTransition") as RotateTransition;
            pageLoader = new VisualTreePerfHelper(transitionPresenter);

            // Both frames are created once and reused, so each keeps its last page across view
            // switches. Only the advanced frame shows the sub-navigation row and the light
            // backdrop.
            advancedView = new ContentFrame();
            advancedView.IsAdvanced = true;
            advancedView.subNavigation.NavigationItemSelected +=
                new SubNavigation.NavigationItemSelectedEventHandler(subNavigation_NavigationItemSelected);

            standardView = new ContentFrame();
        }

        #endregion

        void subNavigation_NavigationItemSelected(object sender, string section, string item, bool isTranslateLeft)
        {
            
        }


        #region Properties

        /// <summary>
        /// Read-only; it only changes through ToggleAdvanced.
        /// </summary>
        public bool IsAdvanced
        {
            get
            {
                return isAdvanced;
            }
        }

#endregion

        /// <summary>
        /// Toggle ui between standard & advanced view
        /// </summary>
        /// <param name="enableAdvanced">Indicating advanced if true and standard if false</param>
        /// <param name="pageKeyPrefix">
        /// Key point to different navigation set while ui toggles
        /// </param>
        public void ToggleAdvanced(bool enableAdvanced, string pageKeyPrefix)
        {
            // Uses the default of no light transition.
            ToggleAdvanced(enableAdvanced, pageKeyPrefix, false);
        }

        public void ToggleAdvanced(bool isAdvanced, string key, bool lightTransition)
        {
            // Does nothing when the requested view is already active. Otherwise it flips upward
            // into advanced and downward into standard.
            if (this.isAdvanced != isAdvanced)
            {
                this.isAdvanced = isAdvanced;

                transitionPresenter.Transition = rotateTransition;

                if (this.isAdvanced)
                {
                    rotateTransition.Direction = RotateDirection.Up;

                    // Sub-navigation items are loaded before the advanced view is shown.
                    LoadSubNavigationItems(advancedView, key);

                    // For example, a key of "Display" gives "Advanced.Display". A null key gives
                    // "Advanced.", because concatenating null adds nothing.
                    advancedView.Tag = "Advanced." + key;
                    transitionPresenter.Content = pageLoader.CacheVisual(advancedView);

                }
                else
                {
                    rotateTransition.Direction = RotateDirection.Down;

                    standardView.Tag = "Standard." + key;
                    transitionPresenter.Content = pageLoader.CacheVisual(standardView);
                }
            }
        }

        private void LoadSubNavigationItems(ContentFrame view, string key)
        {
        }



        /// <summary>
        /// Navigate to target page
        /// </summary>
        /// <param name="element">FrameworkElement type indicating target page</param>
        /// <param name="isTranslateLeft">Page slides in from the right if true, from the left if false</param>
        public void Navigate(FrameworkElement element, bool isTranslateLeft, bool skipTransition, params object[] parameters)
        {
            // Routes to whichever view is active; the other frame keeps its current page.
            if (IsAdvanced)
            {
                advancedView.Navigate(element, isTranslateLeft, skipTransition, parameters);
            }
            else
            {
                standardView.Navigate(element, isTranslateLeft, skipTransition, parameters);
            }
        }

        #region Events


        #endregion
    }
}
