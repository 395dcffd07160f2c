/*
 * Holds a named procedure as a press step and an optional release step, each being a recording
 * function with an optional parameter. The shorter constructor of each class leaves the parameter,
 * or the release step, null.
 */
namespace Solridex.InSync
{
	public class MicrophoneProcedureFunction
	{
		public readonly RecordingFunction RecordingFunction;
		public readonly object RecordingFunctionParameter;

		public MicrophoneProcedureFunction(RecordingFunction recordingFunction)
		{
			RecordingFunction = recordingFunction;
		}

		public MicrophoneProcedureFunction(RecordingFunction recordingFunction, object recordingFunctionParameter)
		{
			RecordingFunction = recordingFunction;
			RecordingFunctionParameter = recordingFunctionParameter;
		}
	}

	public class MicrophoneProcedure
	{
		public readonly string Name;
		public readonly MicrophoneProcedureFunction Press;
		public readonly MicrophoneProcedureFunction Release;

		public MicrophoneProcedure(string name, MicrophoneProcedureFunction press)
		{
			Name = name;
			Press = press;
			// A procedure built this way has no release step, so any code reading Release must
			// allow for null.
			Release = null;
		}

		public MicrophoneProcedure(string name, MicrophoneProcedureFunction press, MicrophoneProcedureFunction release)
		{
			Name = name;
			Press = press;
			Release = release;
		}
	}
}
