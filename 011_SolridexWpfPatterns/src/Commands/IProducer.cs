/*
 * Exposes a current product, reports whether one exists, and declares ProductChanged for change
 * notification.
 */
using System;

namespace Solridex.WpfPatterns.Commands
{
    public interface IProducer<T>
    {
        #region Properties
        T Product { get; }
        bool HasProduct { get; }
        #endregion

        #region Events
        event EventHandler ProductChanged;
        #endregion
    }
}
