/*
 * Configures a device against the in-process server through ServiceProxy, then looks it up again
 * by identifier alone and checks that its configuration came back. Configuration runs in order:
 * fetch the device, add a root folder under its folders link, then add a subfolder and an option
 * under the links that root folder returns. The device session token from the first fetch
 * authorizes every step.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Solridex.ShadowSync.Model;
using Xunit;

namespace Solridex.InSync.ServiceProxy.Tests
{
	/// <summary>
	/// A device as the device subsystem reads it back after configuring it, and as the upload run
	/// asks for it, by identifier alone.
	/// </summary>
	public class DeviceConfigurationTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture fixture;

		public DeviceConfigurationTests(ServerFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public async Task ConfiguredDeviceComesBackWithItsRootFolderAndIsFoundWithoutTypeId()
		{
			var ct = CancellationToken.None;
			using (var proxy = new ServiceProxy())
			{
				await proxy.InitializeAsync(fixture.BaseUri);
				// The first lookup passes a type id of 1 and both flags true; Data unwraps the
				// returned container.
				var device = (await proxy.GetDeviceAsync(1, "DS-9500 0077", true, true, ct)).Data;
				var root = await proxy.AddDeviceFolderAsync(device.DeviceSessionToken, device.FoldersUri, device.Data, new DeviceFolder { Name = "Device" }, ct);
				await proxy.AddDeviceSubFolderAsync(device.DeviceSessionToken, root.FoldersUri, new DeviceFolder { Name = "A" }, root.Data, ct);
				await proxy.AddDeviceFolderOptionAsync(device.DeviceSessionToken, root.OptionsUri, new DeviceFolderConfigurationOption { ClientId = fixture.Url("Clients/1") }, ct);

				// The second lookup passes a null type id and both flags false and must still find
				// the same device.
				var found = await proxy.GetDeviceAsync(null, "DS-9500 0077", false, false, ct);

				Assert.Equal(ContainerStatus.Success, found.Status);
				Assert.Equal(device.DeviceUri, found.Data.DeviceUri);
				// After configuring, the device must report IsConfigured and both dictation-log
				// flags set.
				Assert.True(found.Data.Data.IsConfigured);
				Assert.True(found.Data.Data.ShowsDictationLog);
				Assert.True(found.Data.Data.PrintsDictationLog);
				// The root folder is matched by id and must hold only subfolder "A" and only the
				// client option added above.
				Assert.Equal(root.Data.Id, found.Data.Data.RootFolder.Id);
				Assert.Equal("A", found.Data.Data.RootFolder.Folders.Single().Name);
				Assert.Equal(fixture.Url("Clients/1"), found.Data.Data.RootFolder.Configurations.Single().ClientId);
			}
		}
	}
}
