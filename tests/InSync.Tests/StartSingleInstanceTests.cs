/*
 * Two SingleInstanceSubsystem objects initialized on the same mutex name and shared-memory name
 * act as two copies of the program. The first to initialize becomes primary, and the second passes
 * file paths through shared memory for the first to read. Each test uses fresh GUID names, so
 * tests never share a mutex or memory block with each other or with a running program.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.SingleInstance;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// Two copies of the program, as two subsystems in this process on the same names.
	/// </summary>
	public class StartSingleInstanceTests
	{
		[Fact]
		public void ASecondCopyHandsItsFilesToTheFirstOnce()
		{
			string mutexName = "t3-" + Guid.NewGuid().ToString("N"), memoryName = "t3-" + Guid.NewGuid().ToString("N");
			// More than 200 characters long and containing a non-ASCII letter, so both length and
			// encoding have to survive the trip through shared memory.
			var longName = @"C:\Diktate\" + new string('x', 200) + "-Müller.dss";
			var first = new SingleInstanceSubsystem();
			first.Initialize(mutexName, memoryName);
			try
			{
				var second = new SingleInstanceSubsystem();
				second.Initialize(mutexName, memoryName);
				second.AddUploadFile(@"C:\Diktate\a.wav");
				second.AddUploadFile(longName);
				// The second copy is disposed before the first reads, yet its paths are still
				// there to read.
				second.Dispose();

				Assert.True(first.IsPrimaryApplication);
				Assert.False(second.IsPrimaryApplication);
				Assert.Equal(new[] { @"C:\Diktate\a.wav", longName }, first.GetUploadfiles().ToArray());
				// Reading drains the shared list, so a second read finds nothing.
				Assert.Empty(first.GetUploadfiles());
			}
			finally
			{
				first.Dispose();
			}
		}

		[Fact]
		public void ReadingOnlyTheFirstFileLetsTheSecondCopyAddMore()
		{
			string mutexName = "t3-" + Guid.NewGuid().ToString("N"), memoryName = "t3-" + Guid.NewGuid().ToString("N");
			var first = new SingleInstanceSubsystem();
			first.Initialize(mutexName, memoryName);
			var second = new SingleInstanceSubsystem();
			second.Initialize(mutexName, memoryName);
			try
			{
				second.AddUploadFile(@"C:\Diktate\a.wav");
				second.AddUploadFile(@"C:\Diktate\b.wav");

				// Only the first entry of the enumeration is taken, so the read stops after a.wav.
				Assert.Equal(@"C:\Diktate\a.wav", first.GetUploadfiles().First());
				// Adding c.wav has to return within 5000 ms instead of blocking on the partial
				// read.
				Assert.True(Task.Run(() => second.AddUploadFile(@"C:\Diktate\c.wav")).Wait(5000));
			}
			finally
			{
				second.Dispose();
				first.Dispose();
			}
		}

		[Fact]
		public void ASecondCopyFailsWhenTheFirstHasNoSharedMemory()
		{
			string mutexName = "t3-" + Guid.NewGuid().ToString("N");
			var first = new SingleInstanceSubsystem();
			first.Initialize(mutexName, "t3-" + Guid.NewGuid().ToString("N"));
			try
			{
				// Same mutex but a different memory name: this copy is not primary and cannot
				// reach the first copy's memory, so Initialize throws.
				Assert.ThrowsAny<Exception>(() => new SingleInstanceSubsystem().Initialize(mutexName, "t3-" + Guid.NewGuid().ToString("N")));
			}
			finally
			{
				first.Dispose();
			}
		}
	}
}
