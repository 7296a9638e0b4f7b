/*
 * Shows an information dialog that the user can turn off for a given key. Show fills the header
 * and text properties, then asks InfoDialogUtility whether the screen for that key should appear.
 * ContinueCommand hides the dialog and, if the box was ticked, records that key as not to be shown
 * again. Each setter raises a change notification so that bound views update.
 */
using System.Linq.Expressions;
using Torritix.FeatureEnhancementPack.Common.Framework.Commands;
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;
using Torritix.FeatureEnhancementPack.SmartSettings.Domain;


namespace Torritix.FeatureEnhancementPack.SmartSettings.ViewModels
{
    internal class InfoDialogViewModel : ViewModel
    {
        /// <summary>
        /// Decides whether a key's screen is shown and stores the choice to suppress it; the
        /// parameterless constructor creates its own instance.
        /// </summary>
        private readonly InfoDialogUtility _infoDialogUtility;
        private string _header;
        private string _mainText;
        private string _subText;
        private bool _isVisible;
        private bool _doNotShowAgain;
        private DelegateCommand _continueCommand;
        /// <summary>
        /// Holds the key from the most recent Show call, which Continue uses, so Continue is only
        /// meaningful after Show.
        /// </summary>
        private string _currentKeyName;

        public string Header
        {
            get { return _header; }
            private set
            {
                _header = value;
                RaisePropertyChanged(() => Header);
            }
        }

        public string MainText
        {
            get { return _mainText; }
            private set
            {
                _mainText = value;
                RaisePropertyChanged(() => MainText);
            }
        }

        public string SubText
        {
            get { return _subText; }
            private set
            {
                _subText = value;
                RaisePropertyChanged(() => SubText);
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set
            {
                _isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        public bool DoNotShowAgain
        {
            get { return _doNotShowAgain; }
            set
            {
                _doNotShowAgain = value;
                RaisePropertyChanged(() => DoNotShowAgain);
            }
        }

        public DelegateCommand ContinueCommand
        {
            get
            {
                // The command is created on first read and then reused, so every reader gets the
                // same instance.
                if (_continueCommand == null)
                {
                    _continueCommand = new DelegateCommand(Continue);
                }
                return _continueCommand;
            }
        }

        /// <summary>
        /// Chains to the other constructor with a new InfoDialogUtility.
        /// </summary>
        public InfoDialogViewModel()
            : this(new InfoDialogUtility())
        {

        }

        public InfoDialogViewModel(InfoDialogUtility infoDialogUtility)
        {
            _infoDialogUtility = infoDialogUtility;
            IsVisible = false;
            DoNotShowAgain = false;
        }

        /// <summary>
        /// The text is set before IsVisible so it is in place when the dialog appears. The tick box
        /// is reset so an earlier choice does not carry over. Visibility is whatever ShowScreen
        /// returns, so an already suppressed key leaves the dialog hidden.
        /// </summary>
        public void Show(string keyName, string header, string mainText, string subText)
        {
            Header = header;
            MainText = mainText;
            SubText = subText;
            _currentKeyName = keyName;
            DoNotShowAgain = false;
            IsVisible = _infoDialogUtility.ShowScreen(keyName);
        }

        private void Continue()
        {
            // Suppression is only recorded when the user ticked the box. In every case the dialog
            // is hidden and the box is cleared afterwards.
            if (DoNotShowAgain) _infoDialogUtility.DoNotShowScreenInFuture(_currentKeyName);

            IsVisible = false;
            DoNotShowAgain = false;
        }
    }
}
