/*
 * Checks how the database subsystem merges what it already holds in memory with the file that
 * InitializeAsync reads. LoginBeforeLoad writes a user and a client's locations before any load.
 * Each test then loads either a file an earlier instance wrote to or a file of junk bytes, and
 * checks that this run's writes survive the load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.Database.Entities;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The DatabaseSubsystem in App's order: the remembered login writes the user and the client's
	/// lists before InitializeAsync reads the file an earlier run left.
	/// </summary>
	public class SubsystemsDatabaseTests : IDisposable
	{
		private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "t3database_" + Guid.NewGuid().ToString("N"))).FullName;
		private readonly Uri userId = new Uri("http://localhost/ShadowSync/Users/1");
		private readonly Client client = new Client { Id = new Uri("http://localhost/ShadowSync/Client") };
		private readonly Location[] clientLocations =
		{
			new Location { Id = new Uri("http://localhost/ShadowSync/Locations/1") },
			new Location { Id = new Uri("http://localhost/ShadowSync/Locations/2") },
		};

		private string DatabaseFilePath => Path.Combine(folder, "database.enc");

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		private DatabaseSubsystem LoginBeforeLoad()
		{
			var database = new DatabaseSubsystem();
			database.UpdateUser(new User { Id = userId, FullName = "Dr. John Doe" });
			database.SetLocationsForClient(client, clientLocations);
			return database;
		}

		[Fact]
		public async Task TheLoadKeepsWhatThisRunWroteAndHoldsEachLinkOnce()
		{
			// The earlier instance is bound to the file first, so its later updates reach the file
			// the second instance loads. It gives the same user a different full name.
			var earlier = new DatabaseSubsystem();
			await earlier.InitializeAsync(DatabaseFilePath);
			earlier.UpdateUser(new User { Id = userId, FullName = "John Doe" });
			earlier.UpdateUser(new User { Id = new Uri("http://localhost/ShadowSync/Users/2") });
			earlier.SetLocationsForClient(client, clientLocations);

			var database = LoginBeforeLoad();
			// The load comes after this run's writes. The checks show that the user keeps this
			// run's name, the second user is added from the file, and the client's two locations
			// are held once each, although both instances set them.
			await database.InitializeAsync(DatabaseFilePath);

			Assert.True(database.TryGetUser(userId, out var user));
			Assert.Equal("Dr. John Doe", user.FullName);
			Assert.True(database.TryGetUser(new Uri("http://localhost/ShadowSync/Users/2"), out _));
			// locationsForClient is private, so it is read by reflection. A link duplicated by the
			// merge would show up as a list of four.
			var locationsForClient = (Dictionary<Uri, List<Uri>>)typeof(DatabaseSubsystem).GetField("locationsForClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(database);
			Assert.Equal(new[] { clientLocations[0].Id, clientLocations[1].Id }, locationsForClient[client.Id]);
		}

		[Fact]
		public async Task AnUnreadableFileLeavesWhatThisRunWrote()
		{
			// Three bytes are not a readable database file, so the load has to fail without wiping
			// the user that was written before it.
			File.WriteAllBytes(DatabaseFilePath, new byte[] { 1, 2, 3 });

			var database = LoginBeforeLoad();
			await database.InitializeAsync(DatabaseFilePath);

			Assert.True(database.TryGetUser(userId, out _));
		}
	}
}
