/*
 * Signs in against the shared test server, follows a transcription to its XPS file and checks the
 * package structure down to a page. One ServerFixture serves every test in the class.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;
using static Solridex.InSync.ServiceProxy.Tests.ServerFixture;

namespace Solridex.InSync.ServiceProxy.Tests
{
	public class TranscriptionXpsTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture fixture;

		public TranscriptionXpsTests(ServerFixture fixture)
		{
			this.fixture = fixture;
		}

		/// <summary>
		/// The XPS document the transcription window asks for: its format is found by the link
		/// title the proxy looks for, and the file opens as a package whose fixed document sequence
		/// leads to a page.
		/// </summary>
		[Fact]
		public async Task TranscriptionXpsFormatOpensAsAFixedDocumentSequence()
		{
			var ct = CancellationToken.None;
			using (var proxy = new ServiceProxy())
			{
				await proxy.InitializeAsync(fixture.BaseUri);
				var session = await proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2024"), null, "InSync", AppVersion, Workstation, ct);

				// Each result feeds the next: transcription, its XPS format link, the file URI,
				// then the file stream.
				var transcription = await proxy.GetTranscriptionAsync(session, fixture.Url("Transcriptions/5001"), ct);
				var fileUri = await proxy.GetTranscriptionDocumentFormatAsync(session, transcription.XpsDocumentFormatUri, ct);
				using (var stream = await proxy.GetTranscriptionFileAsync(session, fileUri, ct))
				using (var package = Package.Open(stream, FileMode.Open, FileAccess.Read))
				{
					// Reads a part's XML, takes the Source attribute of the root's one child, and
					// resolves it against the part's URI; Single throws unless there is exactly
					// one child.
					PackagePart Referenced(PackagePart part) => package.GetPart(PackUriHelper.ResolvePartUri(part.Uri,
						new Uri((string)XDocument.Load(part.GetStream()).Root.Elements().Single().Attribute("Source"), UriKind.Relative)));

					// The package-level fixed-representation relationship leads to the document
					// sequence.
					var sequence = package.GetPart(package.GetRelationshipsByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation").Single().TargetUri);
					Assert.Equal("application/vnd.ms-package.xps-fixeddocumentsequence+xml", sequence.ContentType);
					// Two hops: sequence to fixed document, then document to page.
					Assert.Equal("application/vnd.ms-package.xps-fixedpage+xml", Referenced(Referenced(sequence)).ContentType);
				}
			}
		}
	}
}
