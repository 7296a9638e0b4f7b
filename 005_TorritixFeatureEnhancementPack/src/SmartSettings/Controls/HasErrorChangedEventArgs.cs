using System;

namespace Torritix.FeatureEnhancementPack.SmartSettings.Controls
{
    /// <summary>
    /// Details of an error-state change.
    /// </summary>
    public class HasErrorChangedEventArgs : EventArgs
    {
        public bool HasError { get; set; }
    }
}
