using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Torritix.FeatureEnhancementPack.Common;
using Torritix.FeatureEnhancementPack.HotkeySettings.Properties;
using TorritixHotkeyLib;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    /// <summary>
    /// The "Hotkeys" tab of Keyboard Properties. Lists the hotkeys that the keyboard hotkey provider
    /// reports; Edit picks another action, Delete leaves the key undefined, and Apply writes the
    /// actions back to the provider.
    /// </summary>
    [ComVisible(true)]
    [Guid("A1A253D2-F06C-4DF5-A507-4047AEC6402F")]
    [PropertySheetCtrlPanelPage(CtrlPanelPropertyPage.Keyboard)]
    [PropertySheetTitleResource("Hotkeys")]
    public class HotkeysPage : PropertySheetBase
    {
        private const int E_ACCESSDENIED = unchecked((int)0x80070005);

        private HotkeyProvider _provider;

        public HotkeysPage()
        {
            // The WPF list is kept by its handlers, not in a field, so that registration can load
            // this class without WPF.
            HotkeyListView list = new HotkeyListView();
            list.OnEditClick += item => ShowActionMenu(item.Hotkey);
            list.OnDeleteClick += item => ChangeAction(item.Hotkey, HotkeyAction.Undefined);
            this.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = list });
            this.ApplyChanges += () => SaveHotkeys(list);
            LoadHotkeys(list);
        }

        private void LoadHotkeys(HotkeyListView list)
        {
            try
            {
                _provider = new HotkeyProvider();
            }
            catch (COMException ex)
            {
                ShowError(Resources.ErrorComProviderCreate, ex);
                return;
            }

            try
            {
                foreach (HotkeyDefinition definition in _provider.QueryHotkeys())
                {
                    Hotkey hotkey = new Hotkey { Key = definition.Key };
                    SetAction(hotkey, definition.Action);
                    // A key the provider marks as not supported is shown but cannot be changed.
                    list.Add(hotkey).IsEditable = definition.Action != HotkeyAction.NotSupported;
                }
            }
            catch (COMException ex)
            {
                ShowError(Resources.ErrorComProviderQueryHotkeys, ex);
            }
        }

        private void SaveHotkeys(HotkeyListView list)
        {
            try
            {
                foreach (HotkeyListViewItem item in list.Items)
                {
                    if (item.IsEditable)
                    {
                        _provider.SetAction(item.Hotkey.Key, (HotkeyAction)Enum.Parse(typeof(HotkeyAction), item.Hotkey.ActionData));
                    }
                }
            }
            catch (Exception ex) when (ex is COMException || ex is UnauthorizedAccessException)
            {
                ShowError(ex.HResult == E_ACCESSDENIED ? Resources.ErrorComInsufficientPrivileges : Resources.ErrorComHotkeyDataAccess, ex);
            }
        }

        /// <summary>
        /// Offers every action the provider knows, except Undefined and NotSupported, at the mouse.
        /// </summary>
        private void ShowActionMenu(Hotkey hotkey)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (HotkeyAction action in Enum.GetValues(typeof(HotkeyAction)))
            {
                if (action > HotkeyAction.NotSupported)
                {
                    menu.Items.Add(ActionText(action), null, (sender, e) => ChangeAction(hotkey, action));
                }
            }
            menu.Show(Cursor.Position);
        }

        private void ChangeAction(Hotkey hotkey, HotkeyAction action)
        {
            SetAction(hotkey, action);
            this.PendingChange = true;
        }

        private static void SetAction(Hotkey hotkey, HotkeyAction action)
        {
            hotkey.ActionData = action.ToString();
            hotkey.ActionText = ActionText(action);
        }

        /// <summary>
        /// Each action, Undefined and NotSupported included, is shown by the resource of its name.
        /// </summary>
        private static string ActionText(HotkeyAction action)
        {
            return Resources.ResourceManager.GetString(action.ToString(), Resources.Culture);
        }

        private void ShowError(string format, Exception ex)
        {
            string text = string.Format(format, ex.HResult);
            TryWriteLogText(text, ex);
            ShowWindowAlertText(text);
        }
    }
}
