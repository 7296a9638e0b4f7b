/*
 * Shared hotkey-settings types: add-or-edit mode, special-key identifiers, and delegates receiving
 * the HotkeyListViewItem involved in a delete or edit click.
 */
namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    public enum HotkeyEditMode : int
    {
        Add = 0,
        Edit = 1,
    }

    public enum KeySpecial : int
    {
        None = 0,
        Fn = 1,
        ArrowDown = 2,
        ArrowLeft = 3,
        ArrowRight = 4,
        ArrowUp = 5,
    }

    public delegate void OnDeleteClickedEvent(HotkeyListViewItem item);
    public delegate void OnEditClickedEvent(HotkeyListViewItem item);
}
