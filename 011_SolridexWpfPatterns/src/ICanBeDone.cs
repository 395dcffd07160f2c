/*
 * Change-notifying object exposing a read-only IsDone completion flag.
 */
using System.Windows;
using System.ComponentModel;



namespace Solridex.WpfPatterns
{
    public interface ICanBeDone: INotifyPropertyChanged
    {
        #region Properties
        bool IsDone { get; }
        #endregion
    }
}
