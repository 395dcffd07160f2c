/*
 * Single awaited request to delete dictations; it takes no arguments.
 */
using System.Threading.Tasks;

namespace Solridex.InSync.Windows.Home.Sinks
{
    public interface IWorkstationSettingsSink
    {
        Task OnDeleteDictationsAsync();
    }
}
