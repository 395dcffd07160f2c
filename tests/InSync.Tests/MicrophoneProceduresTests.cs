using System.Linq;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Windows.Home.ViewModels;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The procedures App reads from the options' microphone settings, found by the button's name:
	/// a release function other than the press runs once on release, one equal to it repeats.
	/// </summary>
	public class MicrophoneProceduresTests
	{
		[Fact]
		public void HoldRecordRecordsOnPressAndStopsOnRelease()
		{
			var procedures = new MicrophoneSettingsViewModel().Procedures;

			var holdRecord = procedures.Single(i => i.Name == MicrophoneButton.HoldRecord.ToString());
			Assert.Equal(RecordingFunction.Record, holdRecord.Press.RecordingFunction);
			Assert.Equal(RecordingFunction.Pause, holdRecord.Release.RecordingFunction);

			var fastForward = procedures.Single(i => i.Name == MicrophoneButton.FastFoward.ToString());
			Assert.Equal(fastForward.Press.RecordingFunction, fastForward.Release.RecordingFunction);
		}
	}
}
