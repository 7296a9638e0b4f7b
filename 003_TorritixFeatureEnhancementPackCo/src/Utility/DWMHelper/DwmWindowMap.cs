using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    /// <summary>
    /// Gives each window one item of its own, kept for as long as the window lives.
    /// </summary>
    public sealed class DwmWindowMap<T> where T : class
    {
        private readonly ConditionalWeakTable<Window, T> _items = new ConditionalWeakTable<Window, T>();
        private readonly ConditionalWeakTable<Window, T>.CreateValueCallback _create;

        internal DwmWindowMap(Func<Window, T> create)
        {
            _create = window => create(window);
        }

        public T this[Window window]
        {
            get { return _items.GetValue(window, _create); }
        }
    }
}
