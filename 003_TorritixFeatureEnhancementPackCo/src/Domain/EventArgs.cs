using System;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Domain
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public T Data { get; set; }
    }

    /// <summary>
    /// Event arguments carrying two values.
    /// </summary>
    public class EventArgs<T1, T2> : EventArgs
    {
        public T1 Data1 { get; set; }
        public T2 Data2 { get; set; }
    }
}
