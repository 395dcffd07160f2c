/*
 * Adds a read-only HasChanged flag to property-change notification.
 */
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
    internal interface IViewModelHasChanged : INotifyPropertyChanged
    {
        bool HasChanged { get; }
    }
}
