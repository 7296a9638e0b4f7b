namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Content (a UIElement) shown in a PopupDialog; it keeps the dialog that shows it.
    /// </summary>
    public interface IPopupDialogContent
    {
        PopupDialog Popup { get; set; }
    }
}
