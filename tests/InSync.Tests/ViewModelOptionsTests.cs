/*
 * Exercises the security and recording option view models without a window. The security tests
 * build a SecuritySettingsViewModel over a small sink that answers the text prompt and records
 * failures. They then drive its commands and properties and check the change flag, the prompt
 * result, the strength rating and the custom file name format. The recording test swaps the
 * preferences object under RecordingSettingsViewModel and checks which edits reach its HasChanged
 * flag.
 */
using System;
using System.Linq;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The options pages that load without a window: the security page with its save and cancel
	/// prompt, and the recording page's change flag the options' save prompt reads.
	/// </summary>
	public class ViewModelOptionsTests
	{
		/// <summary>
		/// Sink answers the text-option prompt by copying Text into the view model's prompt text,
		/// and keeps the last reported failure so a test can assert that none occurred.
		/// </summary>
		private class Sink : ISecuritySettingsSink
		{
			public string Text;
			public Exception Failure;
			public void OnGetCustomFileNameOptionText(SecuritySettingsViewModel securitySettings) => securitySettings.CustomFileNameTextOptionText = Text;
			public void OnSecuritySettingsChangedFailed(Exception e) => Failure = e;
		}

		[Fact]
		public void SecurityPromptOffersSaveAndCancelOnlyAfterAnEdit()
		{
			var security = new SecuritySettingsViewModel(new Sink());
			// A fresh view model has no edits, so neither prompt command can run yet.
			Assert.False(security.SaveSecuritySettings.CanExecute(null));
			Assert.False(security.CancelSecuritySettings.CanExecute(null));

			// A single property edit, here turning encryption off, is enough to count as a change.
			security.EnableEncryption = false;

			Assert.True(security.HasChanged);
			// Each command records its choice in SecuritySettingsPromptResult, and running Save
			// after Cancel shows that the later command overwrites the earlier result.
			security.CancelSecuritySettings.Execute(null);
			Assert.Equal(SecuritySettingsPromptResults.CancelChanges, security.SecuritySettingsPromptResult);
			security.SaveSecuritySettings.Execute(null);
			Assert.Equal(SecuritySettingsPromptResults.SaveChanges, security.SecuritySettingsPromptResult);
		}

		/// <summary>
		/// As these rows show, without encryption the rating is Poor, and encryption without a
		/// custom name is Strong. With both on, the rating follows what the pattern fields expose:
		/// Strong for author and date, Caution with a birthdate, Poor for patient identifiers.
		/// </summary>
		[Theory]
		[InlineData(false, false, new[] { FileNamingOptions.AuthorName }, SecurityStrength.Poor)]
		[InlineData(true, false, new[] { FileNamingOptions.PatientName }, SecurityStrength.Strong)]
		[InlineData(true, true, new[] { FileNamingOptions.AuthorName, FileNamingOptions.DateDictated }, SecurityStrength.Strong)]
		[InlineData(true, true, new[] { FileNamingOptions.AuthorName, FileNamingOptions.Birthdate }, SecurityStrength.Caution)]
		[InlineData(true, true, new[] { FileNamingOptions.PatientID, FileNamingOptions.PatientLastName }, SecurityStrength.Poor)]
		public void FileNamePatternIsRatedByWhatItReveals(bool encryption, bool customName, FileNamingOptions[] pattern, SecurityStrength strength)
		{
			var sink = new Sink();
			var security = new SecuritySettingsViewModel(sink) { EnableEncryption = encryption, UseCustomFileName = customName };

			// The pattern is loaded after both flags are set, so the rating is checked against the
			// final combination, and the null Failure confirms no error was reported through the
			// sink.
			security.LoadCustomFileNameFormatFromList(pattern);

			Assert.Equal(strength, security.Strength);
			Assert.Null(sink.Failure);
		}

		[Fact]
		public void TextOptionIsAddedOnlyWithTheTextThePromptGives()
		{
			var sink = new Sink();
			var security = new SecuritySettingsViewModel(sink);
			// HasChanged is cleared first so the test can tell whether the add itself marks an
			// edit.
			security.HasChanged = false;
			security.SelectedAvailableFileNamingOption = security.AvailableFileNamingOptionList.Single(i => i.Value == FileNamingOptions.Text);

			// With Text still null the prompt gives no text, so nothing is added: the flag stays
			// clear and the list keeps its two starting options.
			security.AddFileNameOption.Execute(null);
			Assert.False(security.HasChanged);
			Assert.Equal(2, security.CurrentFileNamingOptionList.Count);

			// Once the prompt returns text, the option is appended and rendered in brackets after
			// the two defaults, as the expected format shows.
			sink.Text = "Clinic";
			security.AddFileNameOption.Execute(null);
			Assert.True(security.HasChanged);
			Assert.Equal("[Author Name] [Date Dictated] [Clinic]", security.CustomFileNameFormat);
			Assert.Null(sink.Failure);
		}

		[Fact]
		public void RecordingPageCountsEditsOfItsCurrentPreferencesOnly()
		{
			var recording = new RecordingSettingsViewModel();
			var old = new RecordingPreferencesViewModel();
			recording.RecordingPreferences = old;

			// An edit made through the assigned preferences object reaches the page's change flag.
			old.SecondsToRewind = 5;
			Assert.True(recording.HasChanged);

			// Assigning a new preferences object resets HasChanged and stops tracking the old one:
			// later edits to the old object no longer count, while edits to the new one do.
			recording.RecordingPreferences = new RecordingPreferencesViewModel();
			Assert.False(recording.HasChanged);
			old.SecondsToRewind = 9;
			Assert.False(recording.HasChanged);
			recording.RecordingPreferences.UseAudioCues = true;
			Assert.True(recording.HasChanged);
		}
	}
}
