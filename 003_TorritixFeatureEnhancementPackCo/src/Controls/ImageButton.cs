using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Button that shows only its content, without the button chrome (style in ResourceLibrary.xaml).
    /// </summary>
    public class ImageButton : Button
    {
    }
}
