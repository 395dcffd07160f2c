/*
 * Checks the two ways PACS data arrives. For the port type, settings passed through the hook
 * subsystem's preferences-listener interface open a TCP listener, text written to it is raised as
 * SocketMessageReceived along with the port, and settings with port 0 close the listener again.
 * For the XML type, a temporary file is read through PACSDataSerializer, whose mappings match
 * element names at any depth, ignoring case, fill typed PACSData fields, and refuse a value that
 * does not parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.WindowsHook;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// PACS messages as they reach the program. PACSSubsystem itself cannot be loaded under Mono
	/// (its field preferences is a PreferencesSubsystem, whose field _HomeWindowState is a
	/// System.Windows.WindowState), so the socket text is followed to the WindowsHookSubsystem
	/// event PACSSubsystem listens to, and the dropped file through the PACSDataSerializer that
	/// PACSSubsystem reads it with.
	/// </summary>
	public class SubsystemsPacsTests
	{
		/// <summary>
		/// The field mappings the PreferencesSubsystem sets by default.
		/// </summary>
		private static PACSSettings Settings(PACSCommunicationTypes type, int port, params PACSMessageFieldMapping[] more)
		{
			var mappings = new List<PACSMessageFieldMapping>
			{
				new PACSMessageFieldMapping { Field = PACSMessageField.PatientID, Value = "PatientID" },
				new PACSMessageFieldMapping { Field = PACSMessageField.UserName, Value = "Account" },
				new PACSMessageFieldMapping { Field = PACSMessageField.UserField4, Value = "AccessionNumber" },
				new PACSMessageFieldMapping { Field = PACSMessageField.OrderNumber, Value = "OrderNumber" },
			};
			// Extra mappings are added after the four defaults.
			mappings.AddRange(more);
			return new PACSSettings { PACSCommunicationType = type, PACSPort = port, ClosePACSPort = true, FieldMappings = mappings };
		}

		[Fact]
		public async Task SocketTextReachesTheHookOnThePACSPort()
		{
			var hook = new WindowsHookSubsystem(null);
			// Binding to port 0 lets the system pick a free port. The listener is stopped at once
			// so that the hook can bind that port itself.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			var port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// TrySetResult keeps only the first message if the event fires more than once.
			var received = new TaskCompletionSource<SocketMessageRecievedEventArgs>();
			hook.SocketMessageReceived += (sender, e) => received.TrySetResult(e);
			// The preferences callback is called through the interface type.
			IPreferencesListenerSink listener = hook;
			listener.OnPACSCommunicationPreferencesChanged(Settings(PACSCommunicationTypes.Port, port));
			try
			{
				using (var client = new TcpClient())
				{
					await client.ConnectAsync(IPAddress.Loopback, port);
					// The text looks like an HTTP request line with percent-encoded characters,
					// and the event has to pass it on unchanged.
					var text = Encoding.ASCII.GetBytes("GET /jdoe%7C123%7CA1,x,y HTTP/1.1");
					await client.GetStream().WriteAsync(text, 0, text.Length);

					// WhenAny against a five-second delay turns a missing event into a test
					// failure instead of a hang.
					Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
				}
				Assert.Equal("GET /jdoe%7C123%7CA1,x,y HTTP/1.1", received.Task.Result.Message);
				Assert.Equal(port, received.Task.Result.Port);
			}
			finally
			{
				// Sitting in finally, this closes the port even when an assertion fails. The check
				// below then expects a connection to be refused.
				listener.OnPACSCommunicationPreferencesChanged(Settings(PACSCommunicationTypes.Port, 0));
			}
			using (var client = new TcpClient())
			{
				await Assert.ThrowsAnyAsync<SocketException>(() => client.ConnectAsync(IPAddress.Loopback, port));
			}
		}

		private static async Task<PACSData> ReadDroppedFileAsync(string xml, PACSSettings settings)
		{
			// A GUID in the file name keeps test runs apart, and the finally block deletes the
			// file whether or not the read throws.
			var file = Path.Combine(Path.GetTempPath(), "t1pacs_" + Guid.NewGuid().ToString("N") + ".xml");
			File.WriteAllText(file, xml);
			try
			{
				// XmlReader's async methods need Async set in the reader settings, and the
				// serializer's DeserializeAsync is handed this reader.
				using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
				using (var xmlReader = XmlReader.Create(fileStream, new XmlReaderSettings() { Async = true }))
				{
					IXmlSerializer<PACSData> xmlSerializer = new PACSDataSerializer(settings);
					return await xmlSerializer.DeserializeAsync(xmlReader);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public async Task DroppedXmlFileIsReadByItsFieldMappings()
		{
			// The patient ID has spaces around it, ACCOUNT differs in case from its mapping, the
			// order number sits one level deeper, and the location is found through the
			// Loc(ation)? pattern.
			var data = await ReadDroppedFileAsync(
				"<?xml version=\"1.0\"?><Study><Patient><PatientID> 123 </PatientID></Patient><ACCOUNT>jdoe</ACCOUNT><AccessionNumber>A1</AccessionNumber><Order><OrderNumber>O-9</OrderNumber></Order><Loc>12</Loc><Stat>Y</Stat></Study>",
				Settings(PACSCommunicationTypes.XML, 0,
					new PACSMessageFieldMapping { Field = PACSMessageField.LocationID, Value = "Loc(ation)?" },
					new PACSMessageFieldMapping { Field = PACSMessageField.Stat, Value = "Stat" }));

			Assert.Equal("123", data.PatientID);
			Assert.Equal("jdoe", data.UserName);
			Assert.Equal("A1", data.UserField4);
			Assert.Equal("O-9", data.OrderNumber);
			// The Loc text 12 becomes the number 12 and the Stat value Y becomes true. ClientCode
			// has no mapping, so it stays null.
			Assert.Equal(12, data.LocationID);
			Assert.True(data.IsStat);
			Assert.Null(data.ClientCode);
		}

		[Fact]
		public async Task DroppedXmlFileWithAnUnreadableValueIsRefused()
		{
			// The text twelve cannot be read as a location number, so the whole read throws
			// FormatException.
			await Assert.ThrowsAsync<FormatException>(() => ReadDroppedFileAsync(
				"<Study><Loc>twelve</Loc></Study>",
				Settings(PACSCommunicationTypes.XML, 0, new PACSMessageFieldMapping { Field = PACSMessageField.LocationID, Value = "Loc" })));
		}
	}
}
