/*
 * Declares a help-display contract and the MSGRESULT dialog window-long index.
 */
using System.Windows.Interop;

namespace Torritix.FeatureEnhancementPack.Common
{
    internal interface IHaveHelpButton
    {
        void ShowHelp();
    }
    public enum DWL : int
    {
        MSGRESULT = 0
    };
}
