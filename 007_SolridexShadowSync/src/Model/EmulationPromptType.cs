/*
 * Three prompt kinds, held by EmulationPrompt and EmulationListenPrompt alike.
 */
namespace Solridex.ShadowSync.Model
{
	public enum EmulationPromptType
	{
		PatientID,
		AccountNumber,
		OrderNumber
	}
}
