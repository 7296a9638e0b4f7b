namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility
{
    /// <summary>
    /// A page that takes the parameters of the navigation that shows it.
    /// </summary>
    public interface IParameterInitialization
    {
        void Initialize(params object[] parameters);
    }
}
