namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// What heads an AlertBox: ImageOnly shows the icon alone, the other styles the icon and the title.
    /// </summary>
    public enum LogoStyle
    {
        Microsoft,
        Torritix,
        ImageOnly
    }
}
