/*
 * Tests the operation subsystem's rule of one operation at a time. StartOperationAsync begins an
 * operation, CompleteOperationAsync ends it, and ExecuteAsync runs work between the two while
 * telling each registered listener before and after. While one operation runs, a new one that does
 * not wait when busy is refused with OperationTransitionException, and one that waits stays
 * pending until the running one completes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Operation;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The OperationSubsystem as App builds it: one instance, App as a listener, work run through
	/// ExecuteAsync.
	/// </summary>
	public class SubsystemsOperationTests
	{
		/// <summary>
		/// Records each start and each completion as a string, so a test can assert their exact
		/// order. Status updates are ignored.
		/// </summary>
		class Listener : IOperationSubsystemSink
		{
			public readonly List<string> Events = new List<string>();

			public Task StartingOperationAsync(OperationSubsystem operationSubsystem, Operation operation)
			{
				Events.Add("start " + operation.Description);
				return Task.CompletedTask;
			}

			public void UpdatedOperationStatus(OperationSubsystem operationSubsystem, Operation operation, string status)
			{
			}

			public Task CompletingOperationAsync(OperationSubsystem operationSubsystem, Operation operation)
			{
				Events.Add("complete " + operation.Description);
				return Task.CompletedTask;
			}
		}

		[Fact]
		public async Task OperationIsStartedAndCompleted()
		{
			var operations = new OperationSubsystem();
			var listener = new Listener();
			operations.AddListener(listener);

			var result = await operations.ExecuteAsync(new Operation { Description = "Login", ShouldWaitWhenBusy = true }, op =>
			{
				listener.Events.Add("work " + op.Description);
				return Task.FromResult(42);
			});

			Assert.Equal(42, result);
			// The work runs between the start notice and the completion notice, and its return
			// value comes back out of ExecuteAsync.
			Assert.Equal(new[] { "start Login", "work Login", "complete Login" }, listener.Events);
		}

		[Fact]
		public async Task BusyOperationRefusesOneThatDoesNotWaitAndQueuesOneThatDoes()
		{
			var operations = new OperationSubsystem();
			var running = new Operation { Description = "Upload" };
			await operations.StartOperationAsync(running, CancellationToken.None);

			// Starting a second operation that does not wait throws, and so does completing an
			// operation that is not the running one.
			await Assert.ThrowsAsync<OperationTransitionException>(() =>
				operations.StartOperationAsync(new Operation { Description = "Search" }, CancellationToken.None));
			await Assert.ThrowsAsync<OperationTransitionException>(() =>
				operations.CompleteOperationAsync(new Operation { Description = "Search" }));

			// The PACS start waits when busy. The 50 ms delay gives it time to finish if it were
			// not blocked, so its task still being incomplete shows it is queued.
			var waiting = operations.StartOperationAsync(new Operation { Description = "PACS", ShouldWaitWhenBusy = true }, CancellationToken.None);
			await Task.Delay(50);
			Assert.False(waiting.IsCompleted);

			// Completing the running operation releases the waiting one, and its task then
			// finishes.
			await operations.CompleteOperationAsync(running);
			await waiting;
		}

		[Fact]
		public async Task WorkThatFailsStillCompletesItsOperation()
		{
			var operations = new OperationSubsystem();
			var listener = new Listener();
			operations.AddListener(listener);

			// The work throws, and the exception reaches the caller only after the listener has
			// heard of the completion.
			await Assert.ThrowsAsync<InvalidOperationException>(() =>
				operations.ExecuteAsync(new Operation { Description = "Upload" }, op => throw new InvalidOperationException()));

			Assert.Equal(new[] { "start Upload", "complete Upload" }, listener.Events);
			// Next does not wait when busy, so it would throw if the failed operation were still
			// running.
			await operations.StartOperationAsync(new Operation { Description = "Next" }, CancellationToken.None);
		}
	}
}
