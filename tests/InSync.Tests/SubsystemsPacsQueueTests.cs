using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// PACS XML files dropped into the watched folder while a dictation is open. PACSSubsystem loads
	/// under Mono, but its InitializeAsync does not (it takes the PreferencesSubsystem, which holds a
	/// WPF field), nor does the dispatcher hop of the watcher and of the dictation's deactivation
	/// (Mono's WindowsBase has no DispatcherOperation&lt;T&gt;). So the fields InitializeAsync sets
	/// are set here, and the folder scan and the queue processing those paths run are called.
	/// </summary>
	public class SubsystemsPacsQueueTests : IDisposable
	{
		/// <summary>
		/// Answers as App does: with a dictation open, a message is not loaded.
		/// </summary>
		class Listener : IPACSSubsystemListenerSink
		{
			public bool DictationOpen = true;
			public readonly List<PACSMessage> Loaded = new List<PACSMessage>();
			public int Failures;

			public Task<bool> ShouldLoadPACSMessageAsync(PACSMessage message, Operation operation) => Task.FromResult(!DictationOpen);

			public Task LoadPACSMessageAsync(PACSMessage message, Operation operation)
			{
				Loaded.Add(message);
				return Task.CompletedTask;
			}

			public void PACSMessageFailed() => Failures++;

			public void OnPACSPreferencesChangedFailed() => Failures++;
		}

		private readonly string folder = Path.Combine(Path.GetTempPath(), "pacsqueue_" + Guid.NewGuid().ToString("N"));
		private readonly string file;
		private readonly OperationSubsystem operations = new OperationSubsystem();
		private readonly Listener listener = new Listener();
		private readonly PACSSubsystem pacs = new PACSSubsystem();

		public SubsystemsPacsQueueTests()
		{
			Directory.CreateDirectory(folder);
			file = Path.Combine(folder, "study.xml");
			File.WriteAllText(file, "<Study><PatientID>123</PatientID></Study>");
			pacs.AddListener(listener);
			Set("operationSubsystem", operations);
			Set("analyticsSubsystem", new AnalyticsSubsystem());
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		private void Set(string field, object value)
		{
			typeof(PACSSubsystem).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pacs, value);
		}

		/// <summary>
		/// What a watcher event, and the deactivation of a dictation, run once on the dispatcher.
		/// </summary>
		private async Task ProcessFolderAsync(PACSActionTypes action)
		{
			Set("pacsSettings", new PACSSettings
			{
				PACSCommunicationType = PACSCommunicationTypes.XML,
				PACSFolder = folder,
				DefaultPACSXmlAction = action,
				FieldMappings = new List<PACSMessageFieldMapping> { new PACSMessageFieldMapping { Field = PACSMessageField.PatientID, Value = "PatientID" } },
			});
			typeof(PACSSubsystem).GetMethod("UpdateXMLFileList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pacs, new object[] { folder });
			await (Task)typeof(PACSSubsystem).GetMethod("ProcessXMLFilesAsync", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pacs, null);
		}

		[Fact]
		public async Task QueuedFileWaitsForTheOpenDictationAndIsLoadedOnceItCloses()
		{
			await ProcessFolderAsync(PACSActionTypes.Queue);

			Assert.True(File.Exists(file));
			Assert.Empty(listener.Loaded);

			// The PACS operation is not held: the dictation is closed by an operation that does
			// not wait when busy.
			await operations.ExecuteAsync(new Operation { Description = "Complete Dictation" }, op =>
			{
				listener.DictationOpen = false;
				return Task.CompletedTask;
			});
			await ProcessFolderAsync(PACSActionTypes.Queue);

			Assert.Equal("123", Assert.Single(listener.Loaded).Data.PatientID);
			Assert.False(File.Exists(file));
			Assert.Equal(0, listener.Failures);
		}

		[Fact]
		public async Task FileRefusedUnderThePromptActionIsRemoved()
		{
			await ProcessFolderAsync(PACSActionTypes.Prompt);

			Assert.False(File.Exists(file));
			Assert.Empty(listener.Loaded);
			Assert.Equal(0, listener.Failures);
		}
	}
}
