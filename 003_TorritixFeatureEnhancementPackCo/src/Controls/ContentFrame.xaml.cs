/*
 * A user control that shows one feature page at a time inside a transition presenter, with a
 * sliding animation between pages. Navigate passes the page through the page loader's CacheVisual,
 * makes the result the presenter's content, and hands any parameters to pages that implement
 * IParameterInitialization. IsAdvanced shows or hides the sub-navigation row and passes the same
 * mode to the frame background. While advanced, each navigation also highlights the sub-navigation
 * item named after the page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter;
using Torritix.FeatureEnhancementPack.Common.Framework.Utility;
using Torritix.FeatureEnhancementPack.Common.Framework.Controls;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Interaction logic for ContentFrame.xaml
    /// </summary>
    public partial class ContentFrame : UserControl
    {
        #region GlobalVariable
        
        private FadeTransition _fadeTransition = new FadeTransition() { Duration = new Duration(TimeSpan.FromMilliseconds(1)) };
        /// <summary>
        /// Slides in over 200 ms, starting from the right; Navigate rewrites StartPoint on every
        /// animated page change.
        /// </summary>
        private TranslateTransition _translateTransition = new TranslateTransition() { Duration = new Duration(TimeSpan.FromMilliseconds(200)),
            StartPoint = new Point(1,0)};
        /// <summary>
        /// Stays false until the first Navigate call, so that the first page is shown without an
        /// animation.
        /// </summary>
        private bool _isContentLoaded = false;
        #endregion

        #region Navigation

        private bool _isAdvanced = false;
        private VisualTreePerfHelper _pageLoader = null;

        public ContentFrame()
        {
            InitializeComponent();

            // This must come after InitializeComponent, because transitionPresenter is assigned
            // from the XAML there and is null before it.
            _pageLoader = new VisualTreePerfHelper(transitionPresenter);
        }

        public bool IsAdvanced
        {
            get { 
                return _isAdvanced;
            }
            set
            {
                // Only a real change reaches InvalidateAdvanced, so setting the same value again
                // does not touch the layout.
                if (value != _isAdvanced)
                {
                    _isAdvanced = value;
                    InvalidateAdvanced();
                }
            }
        }

        private void InvalidateAdvanced()
        {
            if (_isAdvanced)
            {
                subNavigation.Visibility = Visibility.Visible;
                // Row 0 holds the sub-navigation: 31 units when advanced, 0 when standard. This
                // needs at least one row definition on the grid.
                grid.RowDefinitions[0].Height = new GridLength(31);

                frameBackground.IsAdvanced = true;
            }
            else
            {
                subNavigation.Visibility = Visibility.Collapsed;
                grid.RowDefinitions[0].Height = new GridLength(0);

                frameBackground.IsAdvanced = false;
            }
        }

        /// <summary>
        /// Navigate to target page
        /// </summary>
        /// <param name="element">FrameworkElement type indicating target page</param>
        /// <param name="isTranslateLeft">Page slides in from the right if true, from the left if false</param>
        public void Navigate(FrameworkElement element, bool isTranslateLeft, bool skipTransition, params object[] parameters)
        {
            // On the first call the transition is cleared, so the first page appears at once; on
            // later calls the presenter keeps whatever transition was set last.
            if (!_isContentLoaded)
            {
                transitionPresenter.Transition = null;
                _isContentLoaded = true;
            }
            else if (transitionPresenter.Content != element)
            {
                // The transition is switched off only for this change and switched back on once
                // the content has been assigned.
                if (skipTransition)
                {
                    transitionPresenter.IsTransitionEnabled = false;
                }
                else
                {
                    transitionPresenter.Transition = _translateTransition;
                    DoubleAnimation da = new DoubleAnimation(0, 0.3, new Duration(TimeSpan.FromMilliseconds(100)));
                    da.AutoReverse = true;
                    // True gives StartPoint (1, 0), so the page enters from the right; false gives
                    // (-1, 0), so it enters from the left.
                    if (isTranslateLeft)
                    {
                        _translateTransition.StartPoint = new Point(1, 0);
                    }
                    else
                    {
                        _translateTransition.StartPoint = new Point(-1, 0);
                    }
                }
            }
            // The content is assigned even when it is the same element as before; in that case the
            // transition settings are left as they were.
            transitionPresenter.Content = _pageLoader.CacheVisual(element);

            // Because parameters is a params array, a call with no extra arguments passes an empty
            // array, not null, so such pages still get Initialize with zero items.
            if (parameters != null && element is IParameterInitialization)
            {
                (element as IParameterInitialization).Initialize(parameters);
            }

            if (skipTransition)
            {
                transitionPresenter.IsTransitionEnabled = true;
            }

            // Only advanced mode does this, because the sub-navigation is collapsed in standard
            // mode.
            if (_isAdvanced)
            {
                subNavigation.MakeActive(element.Name);
            }
        }

        #endregion
    }
}
