/*
 * Mediators that answer CanExecute through ICommandMediator and also produce one to five
 * reference-type results from Produce. The single-type form returns the object directly, while the
 * forms with two to five types pack the results into a Tuple.
 */
using System;

namespace Solridex.WpfPatterns.CommandMediators
{
    public interface IProductionCommandMediator<T> : ICommandMediator where T : class
    {
        #region Methods
        T Produce();
        #endregion
    }
    /// <summary>
    /// Tuple items follow type-parameter order: Item1 is T1 and Item2 is T2, and the larger forms
    /// continue the same way.
    /// </summary>
    public interface IProductionCommandMediator<T1, T2> : ICommandMediator where T1 : class where T2 : class
    {
        #region Methods
        Tuple<T1, T2> Produce();
        #endregion
    }
    public interface IProductionCommandMediator<T1, T2, T3> : ICommandMediator where T1 : class where T2 : class where T3 : class
    {
        #region Methods
        Tuple<T1, T2, T3> Produce();
        #endregion
    }
    public interface IProductionCommandMediator<T1, T2, T3, T4> : ICommandMediator where T1 : class where T2 : class where T3 : class where T4 : class
    {
        #region Methods
        Tuple<T1, T2, T3, T4> Produce();
        #endregion
    }
    public interface IProductionCommandMediator<T1, T2, T3, T4, T5> : ICommandMediator where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class
    {
        #region Methods
        Tuple<T1, T2, T3, T4, T5> Produce();
        #endregion
    }
}
