/*
 * Lists the four edges; App.ApplyDockTransform turns each name into a Docked{name}.xaml style
 * file.
 */
namespace Torritix.FeatureEnhancementPack.TouchPanel.Domain
{
    public enum DockLocation
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
