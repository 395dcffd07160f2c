/*
 * Saves records through the cache subsystem, starts a new subsystem over the same folder, and
 * checks that the fields come back. One test saves two clients, one of them with nested labels and
 * password-rule view models, and writes only the Clients cache. The other test writes an
 * appointment and an archived dictation under one culture and reads them back under another, so
 * dates must survive a change of culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.ViewModels;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// Records saved to the cache files and loaded back: view models through their own WriteXml
	/// and ReadXml, nested ones included, and dictations through the cache serializer.
	/// </summary>
	public class ViewModelCacheRecordTests : IDisposable
	{
		/// <summary>
		/// Encrypt is left at its default of false, so these tests run the cache with encryption
		/// off.
		/// </summary>
		private readonly SubsystemsCacheTests.Sink sink = new SubsystemsCacheTests.Sink { Folder = Path.Combine(Path.GetTempPath(), "t1records_" + Guid.NewGuid().ToString("N")) };

		public void Dispose()
		{
			Directory.Delete(sink.Folder, true);
		}

		private async Task<CacheManagementSubsystem> StartAsync()
		{
			var cache = new CacheManagementSubsystem(sink);
			await cache.InitializeAsync();
			return cache;
		}

		[Fact]
		public async Task ClientLabelsAndPasswordRulesComeBack()
		{
			var cache = await StartAsync();
			cache.Save(new UserSessionViewModel { User = new UserViewModel { Id = new Uri("urn:user:1"), Client = new ClientViewModel
			{
				Id = new Uri("urn:client:1"),
				Code = "CL1",
				ClientLabels = new ClientLabelsViewModel { AccountNumber = "Visit" },
				ClientPasswordComplexitySettings = new ClientPasswordComplexitySettingsViewModel { IsCaseSensitive = true, MinimumLength = 8 },
			} } });
			// The second client has no nested settings, which checks that a record lacking them
			// still loads and leaves the other record intact.
			cache.Save(new UserSessionViewModel { User = new UserViewModel { Id = new Uri("urn:user:2"), Client = new ClientViewModel { Id = new Uri("urn:client:2"), Code = "CL2" } } });
			// Only the Clients cache is written, and that is all the reload needs.
			await cache.SaveToDiskAsync(CacheTypes.Clients);

			cache = await StartAsync();
			var client = cache.GetClient("CL1");

			// A failure count of zero shows that no record raised an exception while loading.
			Assert.Equal(0, sink.Failures);
			Assert.NotNull(cache.GetClient("CL2"));
			Assert.Equal("Visit", client.ClientLabels.AccountNumber);
			Assert.True(client.ClientPasswordComplexitySettings.IsCaseSensitive);
			Assert.Equal(8, client.ClientPasswordComplexitySettings.MinimumLength);
		}

		[Fact]
		public async Task DatesComeBackUnderAnotherCulture()
		{
			var culture = CultureInfo.CurrentCulture;
			var id = new Uri("urn:appointment:1");
			// The date carries milliseconds and an offset, so losing precision or misreading the
			// offset would change the instant compared below.
			var date = new DateTimeOffset(2024, 3, 4, 9, 30, 15, 250, TimeSpan.FromHours(-5));
			try
			{
				// en-US and en-GB put day and month in opposite order, so a date stored as
				// culture-specific text would come back wrong.
				CultureInfo.CurrentCulture = new CultureInfo("en-US");
				var cache = await StartAsync();
				cache.Save(new AppointmentViewModel { Id = id, AppointmentDate = date });
				cache.SaveArchivedDictation(new InSyncDictationInfo { FilePath = @"Archive\a.enc", DateSent = date });
				await cache.SaveToDiskAsync();

				CultureInfo.CurrentCulture = new CultureInfo("en-GB");
				cache = await StartAsync();
				Assert.Equal(date, cache.GetAppointment(id, false).AppointmentDate);
				Assert.Equal(date, cache.GetArchivedDictation(@"Archive\a.enc").DateSent);
			}
			finally
			{
				// The current culture is shared state for the thread, so it is restored whatever
				// happens in the test.
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
