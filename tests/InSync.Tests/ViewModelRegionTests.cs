using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Connections;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The region list of the region choice, from the endpoints of this test project's app.config
	/// ("local", and "hidden", which is hidden).
	/// </summary>
	public class ViewModelRegionTests
	{
		/// <summary>
		/// The list opens with the visible servers; showing the hidden options rebuilds it with an
		/// empty id, which lists the hidden servers too.
		/// </summary>
		[Fact]
		public async Task ShowingHiddenOptionsListsTheHiddenServers()
		{
			var subsystem = new ConnectionSettingsSubsystem(Path.Combine(Path.GetTempPath(), "t18-" + Guid.NewGuid().ToString("N") + ".xml"));
			await subsystem.InitializeAsync();

			Assert.Equal(new[] { "local" }, ViewModelFactory.Create(subsystem.Servers, null).Select(i => i.Id));
			Assert.Equal(new[] { "local", "hidden" }, ViewModelFactory.Create(subsystem.Servers, string.Empty).Select(i => i.Id));
		}
	}
}
