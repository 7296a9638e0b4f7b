namespace Torritix.FeatureEnhancementPack.SmartSettings.Domain
{
    /// <summary>
    /// Remembers which info screens the user asked not to see again, as values under the
    /// application's settings key (cleared by the tray menu's Reset).
    /// </summary>
    public class InfoDialogUtility
    {
        public bool ShowScreen(string keyName)
        {
            return !App.ReadSetting(keyName, false);
        }

        public void DoNotShowScreenInFuture(string keyName)
        {
            App.SaveSetting(keyName, true);
        }
    }
}
