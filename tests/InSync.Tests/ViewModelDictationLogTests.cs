/*
 * Tests the dictation log view model's Refresh and Save commands against a sink. Refresh hands the
 * log to the sink's search, which the test holds open with a TaskCompletionSource. While the
 * search runs, IsSearching is true and Refresh cannot execute. When the task ends, whether it
 * succeeds or fails, IsSearching drops back and Refresh is available again, and any exception goes
 * to OnUpdateDictationLogFailed. Save runs only when saving is enabled and a dictation is
 * selected.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The dictation log tab with a sink standing in for App, which searches the archive with the
	/// log's filters.
	/// </summary>
	public class ViewModelDictationLogTests
	{
		private class Sink : IDictationLogSink
		{
			/// <summary>
			/// The search task stays pending until a test completes it or faults it, so the test
			/// decides when the search ends.
			/// </summary>
			public TaskCompletionSource<bool> Search = new TaskCompletionSource<bool>();
			public (DateTime? Start, DateTime? End, UserViewModel User, bool Searching) Filters;
			public Exception Failure;
			public int Saves;

			public Task OnSearchDictationsAsync(DictationLogViewModel log)
			{
				// Captures the filters and IsSearching at the moment the search is called, which
				// shows IsSearching is already true by then.
				Filters = (log.StartDate, log.EndDate, log.SelectedUser, log.IsSearching);
				return Search.Task;
			}

			public Task OnSaveDictationAsync(DictationLogViewModel log) { Saves++; return Task.CompletedTask; }
			public void OnUpdateDictationLogFailed(Exception e) => Failure = e;
			public void OnLoadDictationUsers(DictationLogViewModel log) { }
			public void OnPrintDictations(DictationLogViewModel log) { }
			public void OnUploadDictations(DictationLogViewModel log) { }
			public void OnSendDictationToSupport(DictationLogViewModel log) { }
		}

		/// <summary>
		/// Completes when IsSearching changes to false. A ten-second token cancels the task, so a
		/// broken test fails instead of hanging. It has to be attached before the search task is
		/// finished, because an earlier change would be missed.
		/// </summary>
		private static Task SearchEnded(DictationLogViewModel log)
		{
			var ended = new TaskCompletionSource<bool>();
			log.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(log.IsSearching) && !log.IsSearching) ended.TrySetResult(true); };
			new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token.Register(() => ended.TrySetCanceled());
			return ended.Task;
		}

		[Fact]
		public async Task RefreshSearchesWithTheFiltersAndWaitsForTheSearchToEnd()
		{
			var sink = new Sink();
			var user = new UserViewModel();
			var log = new DictationLogViewModel(sink) { StartDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 1, 31), SelectedUser = user };

			// Execute reaches the sink's search call before it returns, so the filters are already
			// recorded when the next lines check them.
			log.Refresh.Execute(null);

			Assert.Equal((new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), user, true), sink.Filters);
			Assert.False(log.Refresh.CanExecute(null));
			var ended = SearchEnded(log);
			sink.Search.SetResult(true);
			await ended;
			// Once the search has ended, Refresh is enabled again and no failure has been
			// reported.
			Assert.True(log.Refresh.CanExecute(null));
			Assert.Null(sink.Failure);
		}

		[Fact]
		public async Task AFailedSearchIsReportedAndRefreshComesBack()
		{
			var sink = new Sink();
			var log = new DictationLogViewModel(sink);
			var failure = new InvalidOperationException("archive");

			log.Refresh.Execute(null);
			var ended = SearchEnded(log);
			// Faulting the search task is how a failed archive search is simulated.
			sink.Search.SetException(failure);
			await ended;

			// The exact exception the search task faulted with reaches the sink.
			Assert.Same(failure, sink.Failure);
			Assert.True(log.Refresh.CanExecute(null));
		}

		/// <summary>
		/// Save needs both conditions. Execute is called in every case, and the save count shows
		/// that the command does nothing when it cannot execute.
		/// </summary>
		[Theory]
		[InlineData(true, true, true)]
		[InlineData(true, false, false)]
		[InlineData(false, true, false)]
		public void SaveNeedsSavingEnabledAndASelectedDictation(bool enableSave, bool selected, bool canSave)
		{
			var sink = new Sink();
			var log = new DictationLogViewModel(sink) { EnableSaveDictation = enableSave, SelectedDictation = selected ? new DictationLogItemViewModel() : null };

			Assert.Equal(canSave, log.Save.CanExecute(null));
			log.Save.Execute(null);
			Assert.Equal(canSave ? 1 : 0, sink.Saves);
		}
	}
}
