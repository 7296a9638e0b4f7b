/*
 * Holds the top-level view model for the settings screen. The constructor builds a
 * FrontPageViewModel, subscribes to its ShowEditSettings event and re-raises it as
 * TransitionToEdit with the same two data values, so the page transition view listens only to this
 * object. The front page is exposed through a property that raises change notification.
 */
#region Using Directives

using System;
using System.Windows;
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;
using System.Management;
using System.Security.Principal;
using Microsoft.VisualBasic;
//Torritix Tool access
using BelsaZa;

using Torritix.FeatureEnhancementPack.Common.Framework.Utility;
using System.Windows.Controls;
using System.Windows.Interop;
using Torritix.FeatureEnhancementPack.Common.Framework.Domain;
#endregion

namespace Torritix.FeatureEnhancementPack.SmartSettings.ViewModels
{
    internal class MainViewModel : Common.Framework.ViewModels.ViewModel
    {
        #region " Event Handlers/Notifiers"

        /// <summary>
        /// Handled by the page transition view to notify of a move to the Edit page
        /// </summary>
        public event EventHandler<EventArgs<SettingTypeCodes, SmartSettingsProvider>> TransitionToEdit;

        #endregion

        #region " Constructor and EventHandlers"

        /// <summary>
        /// Constructor
        /// </summary>
        public MainViewModel()
        {
            //initiate our view models
            var frontPageViewModel = new FrontPageViewModel();
            // The handler copies Data1 and Data2 into a new args object and sends it with this
            // view model as the sender. If nothing has subscribed to TransitionToEdit yet, the
            // request is dropped.
            frontPageViewModel.ShowEditSettings += (obj, data) => { if (TransitionToEdit != null) TransitionToEdit(this, new EventArgs<SettingTypeCodes, SmartSettingsProvider> { Data1 = data.Data1, Data2 = data.Data2 }); };
            FrontPageViewModel = frontPageViewModel;
        }

        #endregion // Constructor and EventHandlers
        #region " Properties "

        public FrontPageViewModel FrontPageViewModel
        {
            get { return _frontPageViewModel; }
            set
            {
                // Reference comparison: assigning the same instance raises no PropertyChanged, so
                // bound views refresh only when the front page is actually replaced.
                if (_frontPageViewModel != value)
                {
                    _frontPageViewModel = value;
                    RaisePropertyChanged(() => FrontPageViewModel);
                }
            }
        }

        #endregion
        #region " Properties Binding "
        private FrontPageViewModel _frontPageViewModel;
        #endregion
    }
}
