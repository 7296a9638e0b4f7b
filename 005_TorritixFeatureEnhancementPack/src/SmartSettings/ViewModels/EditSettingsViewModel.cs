using System;
using BelsaZa;
using Torritix.FeatureEnhancementPack.Common.Framework.Commands;
using Torritix.FeatureEnhancementPack.Common.Framework.Domain;
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;

namespace Torritix.FeatureEnhancementPack.SmartSettings.ViewModels
{
    /// <summary>
    /// Backs the edit page: Back leaves it, raising TransitionBack with the type edited.
    /// </summary>
    internal abstract class EditSettingsViewModel : ViewModel
    {
        /// <summary>
        /// Handled by the main view to return to the front page.
        /// </summary>
        public event EventHandler<EventArgs<SettingTypeCodes>> TransitionBack;

        protected EditSettingsViewModel()
        {
            BackCommand = new DelegateCommand(Back);
        }

        public DelegateCommand BackCommand { get; private set; }

        protected virtual void Back()
        {
            if (TransitionBack != null)
                TransitionBack(this, new EventArgs<SettingTypeCodes> { Data = SettingType });
        }

        protected abstract SettingTypeCodes SettingType { get; }
    }
}
