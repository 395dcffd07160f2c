/*
 * Walks one signed-in session through most ServiceProxy calls against the shared test server, each
 * step using links returned by the step before. It signs in three ways, reads the user, client and
 * document types, configures a device, searches a patient and visit, posts and uploads a
 * dictation, finds it in the workflow and reads its transcription, files a ticket with an
 * attachment, changes contact details and asks for e-mail verification, then checks the program's
 * versions. BrowserWorker answers the code flow's sign-in page with fixed credentials.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.ServiceProxy.Channels;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.Model.HeaderConfiguration.Searching;
using Solridex.ShadowSync.Model;
using Xunit;
using static Solridex.InSync.ServiceProxy.Tests.ServerFixture;

namespace Solridex.InSync.ServiceProxy.Tests
{
	public class ServiceProxyJobTests : IClassFixture<ServerFixture>
	{
		static readonly Uri Redirect = new Uri("com.example.insync6://app/shadowsync/logincompleted");

		readonly ServerFixture fixture;

		public ServiceProxyJobTests(ServerFixture fixture)
		{
			this.fixture = fixture;
		}

		/// <summary>
		/// Plays the browser of the code flow: opens the sign-in form, posts the credentials and
		/// hands back where the server redirects to.
		/// </summary>
		class BrowserWorker : IAuthorizeChannelWorker
		{
			/// <summary>
			/// AllowAutoRedirect is off so the 302 Found comes back as a response and its Location
			/// header can be returned to the channel as the authorization reply.
			/// </summary>
			public async Task<Uri> AuthorizeAsync(Uri authorizeUri, string authorizationId, CancellationToken cancellationToken)
			{
				using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
				{
					// The sign-in page must contain a password field before the form is posted to
					// the same address.
					Assert.Contains("name=\"password\"", await browser.GetStringAsync(authorizeUri));
					var response = await browser.PostAsync(authorizeUri, new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "jdoe", ["password"] = "Dictate2024" }));
					Assert.Equal(HttpStatusCode.Found, response.StatusCode);
					return response.Headers.Location;
				}
			}
		}

		[Fact]
		public async Task SignInThenDictateSearchAndServeTheUser()
		{
			var ct = CancellationToken.None;
			using (var proxy = new ServiceProxy())
			{
				await proxy.InitializeAsync(fixture.BaseUri);

				// Sign in: legacy login traded for an OAuth token, the code flow with PKCE, a refresh.
				var session = await proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2024"), null, "InSync", AppVersion, Workstation, ct);
				// The legacy session is traded for an OAuth token for the same user, as the user
				// URL comparison below checks.
				var sessionToken = await proxy.UserSessionLoginAsync(ClientId, session, AppVersion, Workstation, ct);
				// The code flow runs through BrowserWorker, with the user name passed in beside
				// it.
				var codeToken = await proxy.OAuthLoginAsync(ClientId, Redirect, AppVersion, Workstation, "jdoe", new BrowserWorker(), ct);
				// Exchanging the refresh token must give a different access token for the same
				// user; that token is used for the rest of the test.
				var token = await proxy.ExchangeRefreshTokenAsync(ClientId, codeToken.RefreshToken, AppVersion, Workstation, ct);
				Assert.Equal(session.UserURL, sessionToken.UserURL);
				Assert.Equal(codeToken.UserURL, token.UserURL);
				Assert.NotEqual(codeToken.Token, token.Token);

				// The user, the client with its settings and labels, the user's document types.
				var user = await proxy.GetUserAsync(token, token.UserURL, ct);
				var client = await proxy.GetClientAsync(token, user.ClientURL, ct);
				var settings = await proxy.GetClientSettingsAsync(token, client.SettingsURL, ct);
				var labels = await proxy.GetClientLabelsAsync(token, client.LabelsURL, ct);
				var documentTypes = await proxy.GetDocumentTypesAsync(token, user.DocumentTypesURL, ct);
				Assert.Equal("jdoe", user.Data.UserName);
				Assert.Equal("NORTHWIND", client.Data.Code);
				Assert.Equal(fixture.Url("DocumentTypes/1"), settings.Content.DefaultDocumentType);
				Assert.Equal("MRN", labels.Content.PatientId);
				// Document types come back in order; the first is used below as the folder
				// option's and the dictation's document type.
				Assert.Equal(new[] { "Consult", "History and Physical" }, documentTypes.Select(i => i.Data.Name));

				// A device with a folder, a subfolder and an option.
				var device = await proxy.GetDeviceAsync(1, "DS-9500 0042", false, false, ct);
				Assert.Equal(ContainerStatus.Success, device.Status);
				var deviceToken = device.Data.DeviceSessionToken;
				// The folder is added under the device's folders link with the device data as
				// parent; the subfolder and option then use the links returned with that folder.
				var folder = await proxy.AddDeviceFolderAsync(deviceToken, device.Data.FoldersUri, device.Data.Data, new DeviceFolder { Name = "A" }, ct);
				await proxy.AddDeviceSubFolderAsync(deviceToken, folder.FoldersUri, new DeviceFolder { Name = "A1" }, folder.Data, ct);
				await proxy.AddDeviceFolderOptionAsync(deviceToken, folder.OptionsUri, new DeviceFolderConfigurationOption { UserId = user.Id, DocumentId = documentTypes.First().Id }, ct);
				// Single requires that the device now has exactly one top-level folder, holding A1
				// and the user's option.
				var folders = (await proxy.GetDeviceFoldersAsync(deviceToken, device.Data.FoldersUri, device.Data.Data, ct)).Single();
				Assert.Equal("A1", folders.Data.Folders.Single().Name);
				Assert.Equal(user.Id, folders.Data.Configurations.Single().UserId);

				// Search patients by last name, then the visits of the first one found.
				var patients = await proxy.PostArtifactSearchAsync(new Query
				{
					Sources = new List<string> { "Patient" },
					Columns = new List<Field> { PatientField.Id.ToField(), PatientField.FullName.ToField() },
					Parameters = new List<QueryParameterFieldData> { new QueryParameterFieldData { Field = PatientField.LastName.ToField(), Data = new TextData { Data = "roe" } } },
				}, client.ArtifactSearchURL, token, ct);
				// Fields[1] is the full name because Columns lists Id first and FullName second;
				// two patients must match, in this order.
				Assert.Equal(new[] { "Jane Roe", "Peter Roeder" }, patients.Select(i => ((TextData)i.Content.Fields[1].Data).Data));
				// The first patient found supplies the code used to search its visits.
				var patient = await proxy.GetPatientAsync(patients.First().PatientLink, token, ct);
				// Single requires exactly one visit for that patient; its link ties the dictation
				// to it.
				var visit = (await proxy.PostArtifactSearchAsync(new Query
				{
					Sources = new List<string> { "PatientVisit" },
					Columns = new List<Field> { PatientVisitField.Description.ToField() },
					Parameters = new List<QueryParameterFieldData> { new QueryParameterFieldData { Field = PatientField.Id.ToField(), Data = new TextData { Data = patient.Content.Code } } },
				}, client.ArtifactSearchURL, token, ct)).Single();

				// A dictation for that visit and its audio; it turns up in the workflow and its
				// transcription is read through the redirect of the dictation's link.
				var dictation = await proxy.PostDictationAsync(deviceToken, device.Data.DictationsUri, new DictationInfo
				{
					User = user.Id,
					DocumentType = documentTypes.First().Id,
					PatientVisit = visit.PatientVisitLink,
					DateDictated = DateTimeOffset.Now,
				}, ct);
				// The dictation is posted with the device token, not the user token.
				Assert.Equal(ContainerStatus.Success, dictation.Status);
				// The audio goes to the edit-media link returned with the dictation, and the
				// upload must report success.
				Assert.True(await proxy.UploadDictationAsync(deviceToken, dictation.Data.EditMediaLink, "audio/wav", new MemoryStream(new byte[] { 82, 73, 70, 70 }), ct));
				// The receipt code assigned to the posted dictation must find exactly one workflow
				// item, whose id must match the transcription's.
				var found = (await proxy.PostWorkflowSearchAsync(token, user.WorkflowSearchURL, new WorkflowSearch { ReceiptCode = dictation.Data.DictationInfo.ReceiptCode }, ct)).Single();
				Assert.Equal("MRN1001", found.Data.Patient.Code);
				var transcription = await proxy.GetTranscriptionAsync(token, dictation.Data.TranscriptionLink, ct);
				Assert.Equal(found.Data.Id, transcription.Data.Id);
				Assert.Equal("Consult", transcription.Data.WorkType.Name);

				// A ticket with an attachment.
				var ticket = await proxy.PostTicketAsync(token, user.TicketsURL, 7, user.Id, "jdoe@northwind.example", "555-0101", "The foot pedal sticks.", ct);
				// The ticket's attachments link takes the attachment entry, and that entry's
				// edit-media link takes the bytes.
				var attachment = await proxy.PostTicketAttachmentAsync(token, ticket.Data.AttachmentsLink, "trace.log", ct);
				Assert.True(await proxy.UploadTicketAttachmentAsync(token, attachment.Data.EditMediaLink, "text/plain", new MemoryStream(new byte[] { 1, 2, 3 })));

				// New contact information, then a verification message asked for.
				var contactInfo = await proxy.GetClientUserContactInfoAsync(token, user.ContactInfoURL, ct);
				await proxy.UpdateContactInfoAsync(token, user.ContactInfoURL, new ClientUserContactInfo { Email = "john.doe@northwind.example" }, ct);
				// After the e-mail changes, verification reads Unverified; sending a message must
				// succeed and move it to Pending.
				Assert.Equal("Unverified", await proxy.GetEmailVerificationAsync(token, contactInfo.EmailVerificationURL, ct));
				Assert.True(await proxy.SendEmailVerificationAsync(token, contactInfo.EmailVerificationURL, ct));
				Assert.Equal("Pending", await proxy.GetEmailVerificationAsync(token, contactInfo.EmailVerificationURL, ct));
				Assert.Equal("john.doe@northwind.example", (await proxy.GetClientUserContactInfoAsync(token, user.ContactInfoURL, ct)).Content.Email);

				// The program's latest version, and the running one, which has an upgrade.
				var program = await proxy.GetProgramAsync(1, ct);
				Assert.Equal("6.1.0", (await proxy.GetProgramVersionAsync(program.LatestVersionUri, ct)).Data.VersionNumber);
				// The fixture's AppVersion is older than the latest version, so an upgrade must be
				// available though not required.
				var running = await proxy.GetProgramVersionNumberAsync(1, AppVersion, ct);
				Assert.True(running.Data.IsUpgradeAvailable);
				Assert.False(running.Data.IsUpgradeRequired);
			}
		}
	}
}
