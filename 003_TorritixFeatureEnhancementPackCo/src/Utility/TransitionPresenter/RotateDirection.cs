namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter
{
    /// <summary>
    /// Diffenrent transition rotation direction
    /// </summary>
    public enum RotateDirection
    {
        /// <summary>
        /// Rotates up to start
        /// </summary>
        Up,
        /// <summary>
        /// Rotates down to start
        /// </summary>
        Down,
        /// <summary>
        /// Rotates left to start
        /// </summary>
        Left,
        /// <summary>
        /// Rotates right to start
        /// </summary>
        Right
    }
}
