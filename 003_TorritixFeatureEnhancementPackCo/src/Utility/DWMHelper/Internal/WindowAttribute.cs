/*
 * Gives internal Desktop Window Manager window attributes fixed numbers, counting up from 1 to 8
 * and then ending with Last.
 */
namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper.Internal
{
    /// <summary>
    /// Desktop Window Manager window attributes
    /// </summary>
    internal enum WindowAttribute
    {
        NonClientRenderingEnabled = 1,
        NonClientRenderingPolicy = 2,
        TransitionsForceDisabled = 3,
        AllowNonClientPainting = 4,
        CaptionButtonBounds = 5,
        NonClientRtlLayout = 6,
        ForceIconicRepresentation = 7,
        Flip3DPolicy = 8,
        /// <summary>
        /// Implicitly takes the value 9, one past Flip3DPolicy, so it marks the end of the numbered
        /// range.
        /// </summary>
        Last
    }
}
