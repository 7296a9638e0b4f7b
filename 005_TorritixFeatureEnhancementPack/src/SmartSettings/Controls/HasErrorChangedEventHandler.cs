/*
 * Declares a delegate type for handlers that receive a sender and a HasErrorChangedEventArgs.
 */
namespace Torritix.FeatureEnhancementPack.SmartSettings.Controls
{
    public delegate void HasErrorChangedEventHandler(object sender, HasErrorChangedEventArgs e);
}
