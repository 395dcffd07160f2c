using System.Threading.Tasks;
using System.Windows.Controls;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// What a Wizard asks of its owner: the pages to show and what to do when it ends.
	/// </summary>
	public interface IWizardSink
	{
		/// <summary>
		/// Next was pressed; the sink navigates the wizard to the next page.
		/// </summary>
		Task OnNextAsync(Wizard wizard);

		/// <summary>
		/// Back was pressed; the wizard returns to previousPage once the sink has prepared it.
		/// </summary>
		Task OnBackAsync(Wizard wizard, Page previousPage);

		Task OnFinishAsync(Wizard wizard);

		Task OnCancelledAsync(Wizard wizard);

		Task OnFailedAsync(Wizard wizard);
	}
}
