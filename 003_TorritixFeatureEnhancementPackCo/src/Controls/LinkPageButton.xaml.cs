/*
 * A button that holds two string dependency properties, Title and SubTitle, for its template to
 * bind to; the CLR properties only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Interaction logic for LinkPageButton.xaml
    /// </summary>
    public partial class LinkPageButton : Button
    {
        public LinkPageButton()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// It is registered without metadata, so the default is null and a change runs no callback.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(LinkPageButton));

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }


        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register("SubTitle", typeof(string), typeof(LinkPageButton));

        public string SubTitle
        {
            get
            {
                return (string)GetValue(SubTitleProperty);
            }
            set
            {
                SetValue(SubTitleProperty, value);
            }
        }

        #endregion
    }
}
