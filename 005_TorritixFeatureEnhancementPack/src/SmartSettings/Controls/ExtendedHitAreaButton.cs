using System.Windows.Controls;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.SmartSettings.Controls
{
    /// <summary>
    /// A button that takes clicks anywhere in its bounds, not only where its content is drawn.
    /// </summary>
    public class ExtendedHitAreaButton : Button
    {
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }
    }
}
